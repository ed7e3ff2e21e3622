#!/bin/sh
# Stand-in for the Dropbox desktop client, installed as /Applications/Dropbox.app (the program
# finds the client there and starts it to link an account). Started, it prints so, and when no
# account is linked it links one as a user signing in would: it makes the synced folder
# $HOME/Dropbox and writes $HOME/.dropbox/info.json naming it.
echo "[dropbox] client started"
if [ ! -f "$HOME/.dropbox/info.json" ]; then
	mkdir -p "$HOME/.dropbox" "$HOME/Dropbox"
	printf '{"personal": {"path": "%s"}}\n' "$HOME/Dropbox" > "$HOME/.dropbox/info.json"
	echo "[dropbox] account linked: $HOME/Dropbox"
fi
