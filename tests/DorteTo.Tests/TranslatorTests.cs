/*
 * Checks that Translator picks its dictionary from the current thread culture, returns unknown
 * keys unchanged and reports dictionary entries that are missing. The culture and Console are
 * swapped for the test and restored in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace DorteTo.Tests
{
    public class TranslatorTests
    {
        /// <summary>
        /// A fresh instance made through the non-public constructor reads the culture set just
        /// before, instead of reusing Translator.Instance.
        /// </summary>
        private static Translator ForCulture(string name)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            return (Translator)Activator.CreateInstance(typeof(Translator), true);
        }

        [Fact]
        public void Job7_TextsInTheUsersLanguage()
        {
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            TextWriter oldOut = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Translator de = ForCulture("de-DE");
                Assert.Equal("Alles aktuell halten mit ELLEMEX TuneItUp", de.i18n("Stay updated with Ellemex TuneItUp"));
                Assert.Equal("Bitte warten...Vendor.Tool wird installiert.", string.Format(de.i18n("Installing {0}... Please wait"), "Vendor.Tool"));
                // A key missing from the dictionary comes back as it is, and none of these lookups
                // write anything to the console.
                Assert.Equal("Kein Banner-Text", de.i18n("Kein Banner-Text"));
                Assert.Equal("", output.ToString());

                Assert.Equal("Optimize performance with EllemexCheck", ForCulture("en-US").i18n("Optimize performance with EllemexCheck"));

                // Ein Wörterbuch, dem Texte fehlen, wird gemeldet
                typeof(Translator).GetField("_currentDictionary", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(de, new Dictionary<string, string> { { "Stay updated with Ellemex TuneItUp", "-" } });
                // With the private dictionary swapped for one holding a single entry,
                // CheckIntegrity prints a line for each expected text that is missing and nothing
                // for the one that is present.
                de.CheckIntegrity();
                Assert.Contains("Fehlende Übersetzung: Installations completed successfully.", output.ToString());
                Assert.DoesNotContain("Fehlende Übersetzung: Stay updated", output.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
        }
    }
}
