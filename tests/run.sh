#!/usr/bin/env bash
# Builds the solution and runs all tests against local FTP (vsftpd) and SFTP (sshd) servers
# on 127.0.0.1, started here with their own configs and stopped at the end. Run as root.
set -eu
root=$(cd "$(dirname "$0")/.." && pwd)
work=$(mktemp -d)
user=calltester
password=Tracker-test-1
id "$user" >/dev/null 2>&1 || useradd -m -s /bin/bash "$user"
echo "$user:$password" | chpasswd
home=$(getent passwd "$user" | cut -d: -f6)
rm -rf "$home"/calls*

mkdir -p /var/run/vsftpd/empty /run/sshd
cat > "$work/vsftpd.conf" <<CONF
listen=YES
listen_address=127.0.0.1
listen_port=2121
anonymous_enable=NO
local_enable=YES
chroot_local_user=YES
allow_writeable_chroot=YES
pasv_min_port=30000
pasv_max_port=30100
seccomp_sandbox=NO
secure_chroot_dir=/var/run/vsftpd/empty
pam_service_name=vsftpd
CONF
ssh-keygen -q -t ed25519 -N '' -f "$work/host_key"
cat > "$work/sshd_config" <<CONF
Port 2222
ListenAddress 127.0.0.1
HostKey $work/host_key
PidFile $work/sshd.pid
PasswordAuthentication yes
UsePAM no
Subsystem sftp internal-sftp
CONF
stop() { kill "$ftp_pid" || true; [ -f "$work/sshd.pid" ] && kill "$(cat "$work/sshd.pid")" || true; rm -rf "$work"; }
vsftpd "$work/vsftpd.conf" &
ftp_pid=$!
trap stop EXIT
/usr/sbin/sshd -f "$work/sshd_config"

export CDR_TEST_HOST=127.0.0.1 CDR_TEST_FTP_PORT=2121 CDR_TEST_SFTP_PORT=2222
export CDR_TEST_USER="$user" CDR_TEST_PASSWORD="$password" CDR_TEST_HOME="$home"
dotnet build "$root/CallDetailRecordTracker.sln"
# A zone west of UTC, so that call times read as UTC where local time is meant fall outside the window.
TZ=America/New_York dotnet test "$root/tests/CallDetailRecordTracker.Tests/CallDetailRecordTracker.Tests.csproj" --no-build
