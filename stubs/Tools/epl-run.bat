@REM Stand-in for EnergyPlus's epl-run.bat: %1 the input without extension, %2 the output without extension, %3 the input's extension, %4 the weather file; each may be quoted (%~n strips the quotes); the rest are not used.
@echo off
"%~dp0energyplus.exe" "%~1.%~3" "%~4" "%~2"
