/*
 * Reads package numbers encoded in the program's own file name, turns them into winget package IDs
 * using a text list fetched from a download service, and installs each one while a splash window
 * shows progress. Main sets the order: GetPackageNumberString validates the digits,
 * GetPackageIdsFromService maps them to IDs, and ShowBannerDuringInstall runs the window on its
 * own STA thread while the main thread calls InstallWithWinget for each ID in turn.
 * InstallEllemexCheck runs last. The static flag _InstallEllemexCheck is written by the window's
 * checkbox and read by Main after the window thread has been joined. Most network, process-start
 * and file failures are caught and written to the console, so the run continues.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;

namespace DorteTo
{
    class Program
    {
        /// <summary>
        /// Starts true, so the helper is installed unless the banner checkbox is cleared, or the
        /// checkbox was never shown because no IDs were found.
        /// </summary>
        internal static bool _InstallEllemexCheck = true;

        // Adresse des Download-Dienstes, per DORTETO_SERVICE_URL einstellbar
        private static string ServiceUrl => Environment.GetEnvironmentVariable("DORTETO_SERVICE_URL") ?? "https://get.vendor.example";

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // A name such as dorteto_000010000312345678.exe carries the numbers. A name that fails
            // validation gives null, which leads to an empty ID array, so no banner is shown.
            var packageIds = GetPackageIdsFromService(GetPackageNumberString(Path.GetFileName(Assembly.GetEntryAssembly().Location)));
            if (packageIds.Length > 0)
            {
                // Translating the URL here also creates the Translator singleton on the main
                // thread before the banner thread first uses it. None of the shown tables has the
                // URL as a key, so it comes back unchanged.
                ShowBannerDuringInstall(
                    packageIds,
                    Translator.Instance.i18n("https://www.vendor.example/eng/products/optimizer/"),
                    "DorteTo.splash.png"
                );
            }

            /*
             * TUNE-105 Integrate EllemexCheck into DorteTo.exe
            */
            if (_InstallEllemexCheck)
                InstallEllemexCheck();
        }

        /// <summary>
        /// Blocks until every package is installed and the user has closed the banner. The form and
        /// its controls are built on a separate thread and reach this thread only through the
        /// captured locals below.
        /// </summary>
        internal static void ShowBannerDuringInstall(
            string[] packageIds,
            string url,
            string resourceName)
        {

            // These stay null until the banner thread assigns them, so the install loop checks
            // label for null and for a created handle before touching it.
            Form banner = null;
            Label label = null;
            Button button = null;
            CheckBox checkBox = null;
            // Signalled once, after the last install. A watcher thread started from the Shown
            // handler waits on it to show the completion text.
            ManualResetEvent installDone = new ManualResetEvent(false);

            // Banner in separatem Thread starten
            var bannerThread = new Thread(() =>
            {
                banner = new Form
                {
                    Text = "DorteTo",
                    Width = 639,
                    Height = 293,
                    StartPosition = FormStartPosition.CenterScreen,
                    FormBorderStyle = FormBorderStyle.FixedSingle,
                    MaximizeBox = false,
                    MinimizeBox = false,
                    TopMost = true,
                    BackgroundImageLayout = ImageLayout.Center,
                };

                // A missing resource gives a null stream, and the banner simply has no background
                // image.
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                        banner.BackgroundImage = Image.FromStream(stream);
                }

                // Zeile für Installationsstatus
                label = new Label
                {
                    Text = "",
                    BackColor = Color.Transparent,
                    ForeColor = Color.White,
                    Height = 40,
                    Top = 135,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font("Segoe UI", 12)
                };
                banner.Controls.Add(label);

                // This Left is only a starting value; the Shown handler recenters the button from
                // its actual width and the client width.
                button = new Button
                {
                    Text = Translator.Instance.i18n("Stay updated with Ellemex TuneItUp"),
                    Width = 250,
                    Height = 40,
                    Top = 170,
                    Left = (banner.ClientSize.Width - 150) / 2,
                    Anchor = AnchorStyles.Bottom,
                    Font = new Font("Segoe UI", 10)
                };
                // Closing the form ends Application.Run on the banner thread, which lets
                // bannerThread.Join below return.
                button.Click += (s, e) =>
                {
                    Process.Start(url);
                    banner.Close();
                };
                banner.Controls.Add(button);

                checkBox = new CheckBox
                {
                    Text = Translator.Instance.i18n("Optimize performance with EllemexCheck"),
                    Checked = true,
                    AutoSize = true,
                    BackColor = Color.Transparent,
                    ForeColor = Color.White,
                    Font = new Font("Segoe UI", 10),
                    Left = 20,
                    Top = 240
                };
                // Runs on the banner thread. Clearing the box turns off the helper install that
                // Main performs after the join.
                checkBox.CheckedChanged += (sender, args) =>
                {
                    _InstallEllemexCheck = checkBox.Checked;
                };
                banner.Controls.Add(checkBox);

                // Example: with a client width of 623 and a button width of 250, the button's Left
                // becomes (623 - 250) / 2 = 186.
                banner.Shown += (s, e) =>
                {
                    // Button mittig zuweisen
                    button.Left = (banner.ClientSize.Width - button.Width) / 2;

                    // Label zentrieren
                    label.Left = 10;
                    label.Width = banner.ClientSize.Width - 20;

                    // Checkbox zentriert unter dem Button
                    checkBox.Left = (banner.ClientSize.Width - checkBox.Width) / 2;
                    // With the button at Top 170 and Height 40, this gives 170 + 40 + 10 = 220,
                    // replacing the Top of 240 set at creation.
                    checkBox.Top = button.Top + button.Height + 10;

                    // Shows the first ID at once, because the install loop skips its updates while
                    // the label's handle does not exist yet.
                    if (packageIds.Length > 0)
                        label.Text = string.Format(Translator.Instance.i18n("Installing {0}... Please wait"), packageIds[0]);

                    // Sobald installDone gesetzt wird, Text aktualisieren
                    new Thread(() =>
                    {
                        // Waiting happens off the UI thread so the form stays responsive. As a
                        // foreground thread, it keeps the process alive until installDone is set.
                        installDone.WaitOne();
                        // If the user has already closed the banner, the handle is gone and the
                        // completion text is skipped.
                        if (banner != null && banner.IsHandleCreated)
                        {
                            // Invoke runs the text change on the banner thread, which owns the
                            // label.
                            label.Invoke(new Action(() =>
                            {
                                label.Text = Translator.Instance.i18n("Installations completed successfully.");
                            }));
                        }
                    }).Start();
                };

                // Runs the message loop on this thread until the banner closes.
                Application.Run(banner);
            });

            // The thread that owns a Windows Forms window must be in a single-threaded apartment.
            bannerThread.SetApartmentState(ApartmentState.STA);
            bannerThread.Start();

            // Installationen durchführen
            foreach (string packageId in packageIds)
            {
                // The form can close between the handle check and Invoke, so any exception is
                // swallowed and the install goes ahead either way.
                try
                {
                    if (label != null && label.IsHandleCreated)
                        label.Invoke(new Action(() =>
                            label.Text = string.Format(Translator.Instance.i18n("Installing {0}... Please wait"), packageId)
                        ));
                }
                catch (Exception)
                {
                }

                // Installs run one after another on this thread, and each call blocks until its
                // process exits.
                InstallWithWinget(packageId);
            }

            // Alle Installationen fertig
            installDone.Set();
            // Returns once the banner is closed. If the user closed it during the installs, this
            // returns right after the loop.
            bannerThread.Join(); // warten bis Banner geschlossen wird
        }

        /// <summary>
        /// Places the helper executable under Program Files, downloading it only when the file is
        /// missing, then starts it without waiting for it.
        /// </summary>
        internal static void InstallEllemexCheck()
        {
            try
            {
                // SpecialFolder.ProgramFiles follows the process's bitness, so a 32-bit process
                // gets the x86 folder.
                string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); // x64-Systeme
                string installFolder = Path.GetFullPath(Path.Combine(programFiles, "Ellemex", "EllemexCheck"));
                string ellemexCheckPath = Path.Combine(installFolder, "EllemexCheck.exe");

                // Ordner anlegen falls nicht vorhanden
                Directory.CreateDirectory(installFolder);

                // Datei herunterladen, falls nicht vorhanden
                if (!File.Exists(ellemexCheckPath))
                {
                    // An existing file is reused as it is; the download happens only when the file
                    // is absent.
                    using (WebClient wc = new WebClient())
                    {
                        // Writing under Program Files normally needs administrator rights. Without
                        // them DownloadFile throws, and the catch below logs the error.
                        wc.DownloadFile(ServiceUrl + "/EllemexCheck.exe", ellemexCheckPath);
                    }
                }

                // EllemexCheck nicht mit dem Elevation-Manifest starten
                // Start ohne Rechteanhebung.
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = ellemexCheckPath;
                // With UseShellExecute false, the executable is started directly by this process,
                // using the install folder as its working directory.
                psi.UseShellExecute = false;
                psi.WorkingDirectory = installFolder;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Failures are only printed, so Main finishes normally either way.
                Console.WriteLine("Fehler beim Download/Start von EllemexCheck: " + ex.Message);
            }
        }

        /// <summary>
        /// Installs one package through winget inside a hidden cmd.exe and waits for it to finish.
        /// IDs with the program's own prefix and IDs with disallowed characters are skipped.
        /// </summary>
        internal static void InstallWithWinget(string packageId)
        {
            // IDs with this prefix are not installed. The 2000 ms pause keeps the banner's status
            // line for that ID on screen before the next one.
            if (packageId.StartsWith("Ellemex.DorteTo"))
            {
                Thread.Sleep(2000);
                return;
            }

            // Nur gültige Package-IDs an die Kommandozeile übergeben
            if (!System.Text.RegularExpressions.Regex.IsMatch(packageId, @"^[A-Za-z0-9._+\-]+$"))
            {
                // Reached for an ID containing any character other than letters, digits, dot,
                // underscore, plus and hyphen, for example a space, quote, & or |. Such an ID is
                // dropped, so it cannot end the quoted --id argument or add cmd operators.
                Console.WriteLine("Ungültige Package-ID: " + packageId);
                return;
            }

            // /c makes cmd exit when winget returns, so WaitForExit below covers the whole winget
            // run. --silent and the two accept flags keep winget from prompting.
            string arguments = $"/c winget install --id \"{packageId}\" --silent --accept-source-agreements --accept-package-agreements";

            // CreateNoWindow hides the console window cmd.exe would otherwise open.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = arguments,
                UseShellExecute = false,
                Verb = "runas",
                CreateNoWindow = true
            };

            try
            {
                using (Process process = Process.Start(psi))
                {
                    // Blocks until cmd and winget have exited.
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fehler beim Starten von Winget: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the digit string after "dorteto_" only if it has at least 13 digits, where the
        /// last 8 form a header and the rest splits into whole 5-digit blocks; otherwise returns
        /// null.
        /// </summary>
        internal static string GetPackageNumberString(string exeFileName)
        {
            if (string.IsNullOrEmpty(exeFileName)) return null;

            // Pattern: "dorteto_" + Zahl + optional ".exe"
            var match = System.Text.RegularExpressions.Regex.Match(
                exeFileName,
                @"dorteto_(.+?)(?:\.exe)?$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
            );

            // Matching ignores case. For "DorteTo_000010000312345678.exe" the lazy group stops
            // before the optional .exe and captures the 18 digits "000010000312345678".
            if (match.Success)
            {
                string numberString = match.Groups[1].Value;
                // 13 is the minimum: one 5-digit block plus the 8-digit header.
                if (numberString.Length < (5 + 8)) return null;
                // 18 digits pass because (18 - 8) % 5 = 0. 17 digits fail because 9 % 5 = 4.
                if ((numberString.Length - 8) % 5 != 0) return null;
                // Any non-digit in the captured part, such as a suffix like " (1)" before .exe,
                // returns null here.
                if (!System.Text.RegularExpressions.Regex.IsMatch(numberString, @"^\d+$")) return null;

                return numberString;
            }

            return null;
        }

        /// <summary>
        /// Downloads the package list and maps each 5-digit block to one line of it. Returns an
        /// empty array for empty input, a download failure, a blank response or a failed header
        /// check.
        /// </summary>
        internal static string[] GetPackageIdsFromService(string packageNumberString)
        {
            if (string.IsNullOrEmpty(packageNumberString)) return new string[] { };

            try
            {
                // Same base URL as the helper download, which can be changed through
                // DORTETO_SERVICE_URL.
                string getPackageUrl = ServiceUrl + "/packages.js";

                using (var client = new WebClient())
                {
                    // DownloadString blocks. Any failure lands in the catch and produces an empty
                    // array.
                    string raw = client.DownloadString(getPackageUrl);
                    // The list must use CRLF line breaks: lines are split only on \r\n, blank
                    // lines are dropped, and the first remaining line is the threshold that the
                    // header is compared with.
                    if (!string.IsNullOrWhiteSpace(raw))
                    {
                        // Rohzeilen splitten und vorbereiten
                        var dictionary = raw.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        // For "000010000312345678" the header is "12345678", and the block part
                        // becomes "0000100003".
                        string headerString = packageNumberString.Substring(packageNumberString.Length - 8);
                        packageNumberString = packageNumberString.Substring(0, packageNumberString.Length - 8);

                        // The header must sort at or after the list's first line. If it sorts
                        // before, this branch is skipped and an empty array is returned.
                        if (string.Compare(headerString, dictionary[0]) >= 0)
                        {
                            // Drops the threshold line so that index 0 refers to the first package
                            // line.
                            dictionary = dictionary.Skip(1).ToArray();

                            // Liste zum Schreiben der IDs
                            var packageIds = new System.Collections.Generic.List<string>();

                            // Zahlenblöcke à 5 Ziffern abarbeiten
                            while (packageNumberString.Length >= 5)
                            {
                                // Each block is five digits, so TryParse yields 0 to 99999, and an
                                // index past the end of the list is skipped silently. For example,
                                // blocks "00001" and "00003" pick the second and fourth package
                                // lines.
                                if (int.TryParse(packageNumberString.Substring(0, 5), out int index) && index >= 0 && index < dictionary.Length)
                                {
                                    packageIds.Add(dictionary[index]); // echte Package-ID hinzufügen
                                }

                                // Removing 5 digits on each pass ends the loop; any remainder
                                // shorter than 5 is ignored.
                                packageNumberString = packageNumberString.Substring(5); // sicheren Block abschneiden
                            }

                            // Order and duplicates follow the blocks, so a repeated block installs
                            // the same ID twice.
                            return packageIds.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Download and parsing errors are only logged, and the empty array below follows.
                Console.WriteLine("Fehler beim Abrufen der Package-IDs: " + ex.Message);
            }

            // Also reached when the response is blank or the header check fails.
            return new string[] { };
        }

    }
}
