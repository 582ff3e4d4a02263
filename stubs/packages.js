20251201
Ellemex.DorteTo.Setup
Mozilla.Firefox
7zip.7zip
Notepad++.Notepad++
Bad Package
