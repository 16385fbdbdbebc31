# Remote support on this machine: PowerShell remoting (WinRM) and Remote Desktop. The firewall rules of group
# GaldaTro let them in only from the support address on the tunnel.
Enable-PSRemoting -Force -SkipNetworkProfileCheck|Out-Null
Set-ItemProperty -Path 'HKLM:\System\CurrentControlSet\Control\Terminal Server' -Name fDenyTSConnections -Value 0
