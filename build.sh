#!/usr/bin/env bash
# Builds everything in Bespoke.slnx and runs every test project under tests/ (--tests: tests only).
# net10.0 test projects run with `dotnet test`; net48 ones run under Mono with
# xunit.runner.console. Tests that need a display run under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then
    exec xvfb-run -a -s "-screen 0 1280x1024x24" "$0" "$@"
fi

export MONO_IOMAP=all
if [ "${1:-}" != "--tests" ]; then
    [ -f stubs/user32/Makefile ] && make -s -C stubs/user32

    dotnet build Bespoke.slnx -nologo -v q -clp:ErrorsOnly

    # The tests run in a network namespace of their own that has only the loopback device, so the
    # gateway's broadcast and multicast datagrams stay on this machine (needs root).
    if [ "$(id -u)" = 0 ] && unshare -n true 2>/dev/null; then
        exec unshare -n bash -c 'ip link set lo up && ip link set lo multicast on &&
            ip route add default dev lo src 127.0.0.1 && ip route add 224.0.0.0/4 dev lo src 127.0.0.1 &&
            exec "$0" --tests' "$0"
    fi
fi

status=0
log=$(mktemp)
for project in tests/*/*.csproj; do
    if grep -q "<TargetFramework>net48</TargetFramework>" "$project"; then
        name=$(basename "$project" .csproj)
        runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
        mono "$runner" "$(dirname "$project")/bin/Debug/$name.dll" -noappdomain 2>&1 | tee -a "$log" || status=1
    else
        dotnet test "$project" --no-build -nologo -v q 2>&1 | tee -a "$log" || status=1
    fi
done

# One closing line for all runners: dotnet test's "Passed: N" / "Failed: N", xunit.console's "Total: N, Errors: N, Failed: N".
awk '/Passed!|Failed!/ { for (i = 1; i <= NF; i++) { if ($i == "Passed:") p += $(i + 1); if ($i == "Failed:") f += $(i + 1) } }
     /Total: [0-9]+, Errors:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i + 1); if ($i == "Errors:") e = $(i + 1); if ($i == "Failed:") x = $(i + 1); if ($i == "Skipped:") k = $(i + 1) } p += t - e - x - k; f += e + x }
     END { printf "%d passed, %d failed\n", p, f }' "$log"
rm -f "$log"
exit $status
