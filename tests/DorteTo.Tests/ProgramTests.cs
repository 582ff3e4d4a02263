/*
 * Runs the program's package-number parsing, service lookup, winget install, EllemexCheck download
 * and install banner inside a fresh temporary working folder. The constructor and Dispose bracket
 * every test: they point PATH at the stubs folder, redirect Console into a StringWriter and
 * restore all of it afterwards. SetService turns a folder into the file URI that the program reads
 * from DORTETO_SERVICE_URL. The banner tests run ShowBannerDuringInstall on a background task and
 * inspect its form through Invoke until it is closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// Die Tests teilen PATH, DORTETO_SERVICE_URL, das Arbeitsverzeichnis und Console
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorteTo.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// The translated completion text that both banner tests expect as the banner's final
        /// label.
        /// </summary>
        private static readonly string Completed = Translator.Instance.i18n("Installations completed successfully.");
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// folder.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "dorteto-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Five levels up from a base directory such as
        /// tests/DorteTo.Tests/bin/Debug/&lt;framework&gt;/ is the repository root, which holds the
        /// stubs folder.
        /// </summary>
        private readonly string _Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
        /// <summary>
        /// These four originals are captured at construction so that Dispose can put them back.
        /// </summary>
        private readonly string _OldDirectory = Directory.GetCurrentDirectory();
        private readonly string _OldPath = Environment.GetEnvironmentVariable("PATH");
        private readonly TextWriter _OldOut = Console.Out;
        private readonly StringWriter _Out = new StringWriter();

        /// <summary>
        /// Prepending the stubs folder to PATH makes executables found there win over same-named
        /// ones later on PATH.
        /// </summary>
        public ProgramTests()
        {
            Directory.CreateDirectory(_Folder);
            Directory.SetCurrentDirectory(_Folder);
            Environment.SetEnvironmentVariable("PATH", _Stubs + Path.PathSeparator + _OldPath);
            Console.SetOut(_Out);
        }

        /// <summary>
        /// Leaves the temporary folder before deleting it recursively, and clears the service URL
        /// so the next test does not inherit it.
        /// </summary>
        public void Dispose()
        {
            Console.SetOut(_OldOut);
            Environment.SetEnvironmentVariable("PATH", _OldPath);
            Environment.SetEnvironmentVariable("DORTETO_SERVICE_URL", null);
            Directory.SetCurrentDirectory(_OldDirectory);
            Directory.Delete(_Folder, true);
        }

        private static void SetService(string folder)
        {
            Environment.SetEnvironmentVariable("DORTETO_SERVICE_URL", new Uri(folder).AbsoluteUri);
        }

        [Fact]
        public void Job1_PackageNumbersFromFileName()
        {
            // The part after the case-insensitive dorteto_ prefix must be whole five-digit groups
            // plus an eight-digit tail, and the extension is optional.
            Assert.Equal("0000100002" + "20251201", Program.GetPackageNumberString("dorteto_000010000220251201.exe"));
            Assert.Equal("00001" + "20251201", Program.GetPackageNumberString("dorteto_0000120251201"));
            Assert.Equal("00001" + "20251201", Program.GetPackageNumberString("DorteTo_0000120251201.EXE"));
            // Four digits before the tail, six digits, a letter or a different prefix all give
            // null.
            Assert.Null(Program.GetPackageNumberString("dorteto_000120251201.exe"));
            Assert.Null(Program.GetPackageNumberString("dorteto_00001020251201.exe"));
            Assert.Null(Program.GetPackageNumberString("dorteto_0000x20251201.exe"));
            Assert.Null(Program.GetPackageNumberString("setup_0000120251201.exe"));
        }

        [Fact]
        public void Job2_PackageIdsFromService()
        {
            // The first line is an eight-digit value and each following line is one package id.
            File.WriteAllText(Path.Combine(_Folder, "packages.js"), "20251201\r\nVendor.First\r\nVendor.Second\r\n");
            SetService(_Folder);

            // Group 1 maps to the first id and group 2 to the second, the zero group adds nothing,
            // and the expected order is reversed.
            Assert.Equal(new[] { "Vendor.Second", "Vendor.First" }, Program.GetPackageIdsFromService("00001" + "00000" + "00002" + "20251202"));
            Assert.Empty(Program.GetPackageIdsFromService("00000" + "20251130"));
            Assert.Empty(Program.GetPackageIdsFromService(null));

            // An unreachable service gives an empty result plus a printed error rather than an
            // exception.
            SetService(Path.Combine(_Folder, "missing"));
            Assert.Empty(Program.GetPackageIdsFromService("00000" + "20251201"));
            Assert.Contains("Fehler beim Abrufen der Package-IDs: ", _Out.ToString());
        }

        [Fact]
        public void Job3_InstallWithWinget()
        {
            // Only Vendor.Tool may reach winget-installed.txt; the id containing a space is
            // rejected with a message, and the setup id is expected to be left out.
            Program.InstallWithWinget("Vendor.Tool");
            Program.InstallWithWinget("Vendor Tool");
            Program.InstallWithWinget("Ellemex.DorteTo.Setup");

            Assert.Equal(new[] { "Vendor.Tool" }, File.ReadAllLines(Path.Combine(_Folder, "winget-installed.txt")));
            Assert.Contains("Ungültige Package-ID: Vendor Tool", _Out.ToString());
        }

        [Fact]
        public void Job6_InstallEllemexCheck()
        {
            SetService(Path.Combine(_Folder, "missing"));
            Program.InstallEllemexCheck();
            Assert.Contains("Fehler beim Download/Start von EllemexCheck: ", _Out.ToString());

            // Clearing the captured output makes the next assertion see only the second call.
            _Out.GetStringBuilder().Clear();
            // The test output directory is expected to provide the EllemexCheck.exe that lands
            // under Ellemex\EllemexCheck in the working folder.
            SetService(AppDomain.CurrentDomain.BaseDirectory);
            Program.InstallEllemexCheck();

            Assert.True(File.Exists(Path.Combine(_Folder, "Ellemex", "EllemexCheck", "EllemexCheck.exe")));
            Assert.DoesNotContain("Fehler beim Download/Start", _Out.ToString());
        }

        private static Form WaitForBanner()
        {
            // Polls for at most 200 × 50 ms = 10 s; if no form has opened by then, the index below
            // fails the test.
            for (int i = 0; i < 200 && Application.OpenForms.Count == 0; i++)
                Thread.Sleep(50);
            return Application.OpenForms[0];
        }

        // Wartet, bis das Banner den Text zeigt, und gibt den zuletzt gezeigten Text zurück
        private static string WaitForLabel(Form banner, string text)
        {
            string shown = null;
            // Gives up after 100 × 50 ms = 5 s and returns whatever was read last.
            for (int i = 0; i < 100 && shown != text; i++)
            {
                Thread.Sleep(50);
                // Invoke reads the label on the form's own UI thread, and Single requires exactly
                // one Label on the banner.
                shown = (string)banner.Invoke(new Func<string>(() => banner.Controls.OfType<Label>().Single().Text));
            }
            return shown;
        }

        [Fact]
        public async Task Job3_BannerDuringInstall()
        {
            // The call blocks until the banner closes, so it runs on a background task while the
            // test drives the form.
            var call = Task.Run(() => Program.ShowBannerDuringInstall(new[] { "Ellemex.DorteTo.Setup", "Vendor.Tool" }, "https://www.vendor.example/", "DorteTo.splash.png"));
            Form banner = WaitForBanner();

            string installing = string.Format(Translator.Instance.i18n("Installing {0}... Please wait"), "Ellemex.DorteTo.Setup");
            Assert.Equal(installing, WaitForLabel(banner, installing));
            Assert.Equal(Completed, WaitForLabel(banner, Completed));
            banner.Invoke(new Action(banner.Close));
            // The call must finish within 10 s after the close; otherwise the delay task wins and
            // the assertion fails.
            Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
        }

        [Fact]
        public async Task Job5_UntickedCheckBoxSkipsEllemexCheck()
        {
            // Nur gewöhnliche IDs: die Installationen enden, bevor das Banner steht
            var call = Task.Run(() => Program.ShowBannerDuringInstall(new[] { "Vendor.Tool" }, "https://www.vendor.example/", "DorteTo.splash.png"));
            Form banner = WaitForBanner();

            Assert.Equal(Completed, WaitForLabel(banner, Completed));
            // The box is unticked on the UI thread before closing, so the program should record
            // that EllemexCheck is declined.
            banner.Invoke(new Action(() => banner.Controls.OfType<CheckBox>().Single().Checked = false));
            banner.Invoke(new Action(banner.Close));
            Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
            Assert.False(Program._InstallEllemexCheck);
        }
    }
}
