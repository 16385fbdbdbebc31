# Undoes Remoting.ps1.
Disable-PSRemoting -Force|Out-Null
Set-ItemProperty -Path 'HKLM:\System\CurrentControlSet\Control\Terminal Server' -Name fDenyTSConnections -Value 1
