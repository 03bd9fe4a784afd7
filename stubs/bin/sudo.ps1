# Stand-in for the "sudo" that Scoop installs (sudo.ps1): runs the rest of the line as given, since the service
# already runs elevated; the exit code is the command's.
$command = $args[0]
$rest = @($args | Select-Object -Skip 1)
& $command @rest
exit $LASTEXITCODE
