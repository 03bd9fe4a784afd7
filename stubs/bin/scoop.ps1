# Stand-in for Scoop, the Windows package manager (scoop.ps1), for the installation domain's calls:
#   scoop install|update|uninstall <app> [--global], scoop update, scoop cache rm <app>, scoop export, scoop list.
# It reads the app's manifest (version, url and hash or architecture.64bit's, bin) from the buckets under the Scoop
# root, fetches the url into <root>/cache, refuses it when its hash does not match, puts it (extracted when a .zip)
# into <root>/apps/<app>/<version>, writes a shim for each bin into <root>/shims and keeps the manifest beside it.
# "export" lists the installed apps, one "name (version) [bucket]" line each, as one array (so that "| ConvertTo-Json"
# gives a JSON array).
# Root: $env:SCOOP (--global: $env:SCOOP_GLOBAL, else $env:SCOOP), default $WINDOWS_HOST/scoop.
$ErrorActionPreference = 'Stop'
$global = $args -contains '--global' -or $args -contains '-g'
$rest = @($args | Where-Object { $_ -notin @('--global', '-g') })
$hostDir = if ($env:WINDOWS_HOST) { $env:WINDOWS_HOST } else { Join-Path $HOME '.windows-host' }
$root = if ($global -and $env:SCOOP_GLOBAL) { $env:SCOOP_GLOBAL } elseif ($env:SCOOP) { $env:SCOOP } else { Join-Path $hostDir 'scoop' }
$apps = Join-Path $root 'apps'; $cache = Join-Path $root 'cache'; $shims = Join-Path $root 'shims'
New-Item -ItemType Directory -Force -Path $apps, $cache, $shims | Out-Null

function Find-Manifest([string] $app) {
    $buckets = Join-Path $root 'buckets'
    if (-not (Test-Path $buckets)) { return $null }
    foreach ($bucket in Get-ChildItem -Directory $buckets) {
        foreach ($dir in @((Join-Path $bucket.FullName 'bucket'), $bucket.FullName)) {
            $file = Join-Path $dir "$app.json"
            if (Test-Path $file) { return @{ Bucket = $bucket.Name; Json = (Get-Content -Raw $file | ConvertFrom-Json) } }
        }
    }
    return $null
}

function Get-Installed([string] $app) {
    $file = Join-Path $apps $app 'current' 'manifest.json'
    if (Test-Path $file) { return Get-Content -Raw $file | ConvertFrom-Json }
    return $null
}

function Install-App([string] $app) {
    $found = Find-Manifest $app
    if (-not $found) { Write-Error "Couldn't find manifest for '$app'." }
    $manifest = $found.Json
    $version = [string]$manifest.version
    $source = if ($manifest.url) { $manifest } elseif ($manifest.architecture.'64bit'.url) { $manifest.architecture.'64bit' } else { $null }
    $urls = @($source.url | Where-Object { $_ }); $hashes = @($source.hash | Where-Object { $_ })
    # Each url is fetched into the cache and checked against its hash (hex, SHA-256 unless "md5:", "sha1:", "sha512:"
    # names another algorithm) before anything is installed; a mismatch installs nothing.
    $fetched = for ($i = 0; $i -lt $urls.Count; $i++) {
        $u = [string]$urls[$i]
        # A url without a scheme is a path of this machine, as Windows takes "D:\packages\app.zip".
        $local = if ($u -match '^https?://') { $null } elseif ([System.IO.Path]::IsPathRooted($u)) { $u } else { ([uri]$u).LocalPath }
        $name = [System.IO.Path]::GetFileName($(if ($local) { $local } else { ([uri]$u).LocalPath }))
        $cached = Join-Path $cache "$app#$version#$name"
        if ($local) { Copy-Item -LiteralPath $local -Destination $cached } else { Invoke-WebRequest -Uri $u -OutFile $cached }
        if ($i -lt $hashes.Count) {
            $algorithm, $expected = if ([string]$hashes[$i] -match '^(md5|sha1|sha256|sha512):(.+)$') { $Matches[1], $Matches[2] } else { 'sha256', [string]$hashes[$i] }
            $actual = (Get-FileHash -Algorithm $algorithm -LiteralPath $cached).Hash
            if ($actual -ne $expected) {
                Remove-Item -Force $cached
                Write-Error "Hash check failed! App: $app URL: $u Expected: $expected Actual: $($actual.ToLower())"
            }
        }
        @{ Name = $name; Cached = $cached }
    }
    $dir = Join-Path $apps $app $version
    New-Item -ItemType Directory -Force -Path $dir | Out-Null
    foreach ($file in $fetched) {
        if ($file.Name -like '*.zip') { Expand-Archive -LiteralPath $file.Cached -DestinationPath $dir -Force }
        else { Copy-Item -LiteralPath $file.Cached -Destination (Join-Path $dir $file.Name) }
    }
    $manifest | Add-Member -NotePropertyName bucket -NotePropertyValue $found.Bucket -Force
    $manifest | ConvertTo-Json -Depth 100 | Set-Content (Join-Path $dir 'manifest.json')
    $current = Join-Path $apps $app 'current'
    if (Test-Path $current) { Remove-Item -Recurse -Force $current }
    New-Item -ItemType SymbolicLink -Path $current -Target $dir | Out-Null
    foreach ($bin in @($manifest.bin | Where-Object { $_ })) {
        $target = Join-Path $current ([string]$bin)
        $shim = Join-Path $shims ([System.IO.Path]::GetFileNameWithoutExtension([string]$bin))
        Set-Content -Path $shim -Value "#!/bin/sh`nexec `"$target`" `"`$@`""
    }
    Write-Output "'$app' ($version) was installed successfully!"
}

$command = $rest[0]
switch ($command) {
    'install' {
        $app = $rest[1]
        if (Get-Installed $app) { Write-Output "WARN  '$app' ($((Get-Installed $app).version)) is already installed."; break }
        Install-App $app
    }
    'update' {
        if ($rest.Count -lt 2) { Write-Output 'Scoop was updated successfully!'; break }
        $app = $rest[1]
        $installed = Get-Installed $app
        if (-not $installed) { Write-Error "'$app' isn't installed." }
        $found = Find-Manifest $app
        if ($found -and [string]$found.Json.version -ne [string]$installed.version) { Install-App $app }
        else { Write-Output "$app`: $($installed.version) (latest version)" }
    }
    'uninstall' {
        $app = $rest[1]
        $installed = Get-Installed $app
        if (-not $installed) { Write-Error "'$app' isn't installed." }
        foreach ($bin in @($installed.bin | Where-Object { $_ })) {
            Remove-Item -Force -ErrorAction SilentlyContinue (Join-Path $shims ([System.IO.Path]::GetFileNameWithoutExtension([string]$bin)))
        }
        Remove-Item -Recurse -Force (Join-Path $apps $app)
        Write-Output "'$app' was uninstalled."
    }
    'cache' {
        if ($rest[1] -eq 'rm') {
            $pattern = if ($rest[2] -and $rest[2] -ne '*') { "$($rest[2])#*" } else { '*' }
            Get-ChildItem -File $cache -Filter $pattern | Remove-Item -Force
        }
    }
    { $_ -in 'export', 'list' } {
        $lines = @(Get-ChildItem -Directory $apps | Where-Object { $rest.Count -lt 2 -or $_.Name -like "*$($rest[1])*" } |
            ForEach-Object { $m = Get-Installed $_.Name; if ($m) { "$($_.Name) ($($m.version)) [$($m.bucket)]" } })
        Write-Output -NoEnumerate $lines
    }
    default { Write-Error "scoop: '$command' isn't a scoop command." }
}
