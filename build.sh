#!/usr/bin/env bash
# Builds everything in Bespoke.sln and runs every test project under tests/.
# net10.0 test projects run with `dotnet test`; net48 ones run under Mono with
# xunit.runner.console. Tests that need a display run under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then
    exec xvfb-run -a -s "-screen 0 1280x1024x24" "$0" "$@"
fi

export MONO_IOMAP=all
[ -f stubs/user32/Makefile ] && make -s -C stubs/user32

dotnet build Bespoke.sln -nologo -v q -clp:ErrorsOnly

status=0
for project in tests/*/*.csproj; do
    if grep -q "<TargetFramework>net48</TargetFramework>" "$project"; then
        name=$(basename "$project" .csproj)
        runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
        mono "$runner" "$(dirname "$project")/bin/Debug/$name.dll" -noappdomain || status=1
    else
        dotnet test "$project" --no-build -nologo -v q || status=1
    fi
done
exit $status
