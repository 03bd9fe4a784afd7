# Loaded by the powershell.exe stand-in before each command: what PowerShell 7 on this host would do differently
# from Windows PowerShell on the appliance.

# Set-Date records the requested date in $WINDOWS_HOST/requests.log and leaves this machine's clock alone.
function Set-Date {
    param([Parameter(Mandatory, Position = 0)][datetime] $Date)
    $hostFolder = if ($env:WINDOWS_HOST) { $env:WINDOWS_HOST } else { Join-Path $HOME '.windows-host' }
    $null = New-Item -ItemType Directory -Force -Path $hostFolder
    $now = (Get-Date).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ")
    Add-Content -Path (Join-Path $hostFolder 'requests.log') -Value "$now Set-Date $($Date.ToString('o'))"
    $Date
}
