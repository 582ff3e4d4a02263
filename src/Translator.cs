/*
 * Chooses one string table from the current culture's language and region, and translates the
 * program's fixed English UI texts through it, falling back to the English text when no
 * translation exists. A single lazily created instance holds the chosen table. The constructor
 * selects the table once and logs any key missing from the English reference set, and i18n only
 * reads it afterwards. Texts that no table contains, such as the product URL passed by Main, come
 * back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DorteTo
{
    internal class Translator
    {
        /// <summary>
        /// Created on first access. In Main that first access happens on the main thread before the
        /// banner thread starts, so calls from the banner thread find the finished instance.
        /// </summary>
        public static Translator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Translator();
                }
                return _instance;
            }
        }
        private static Translator _instance;
        /// <summary>
        /// Null when the culture has no matching table, including English outside GB. i18n then
        /// returns every text unchanged.
        /// </summary>
        private Dictionary<string, string> _currentDictionary;

        /// <summary>
        /// Field initializers run before this body, so every table below is already filled when a
        /// branch assigns it.
        /// </summary>
        private Translator()
        {
            // Culture and region are read only here, so a culture change after the first Instance
            // access has no effect.
            string languageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // Upper-casing lets the comparisons below use codes like "DE" whatever case the
            // culture returns.
            languageCode = languageCode.ToUpper();

            // https://stackoverflow.com/questions/28166479/language-culture-code-is-not-supported-or-could-not-be-found-error
            if (languageCode == "EN")
            {
                // Only the GB region gets en_GB. Other English regions keep a null table, which
                // gives the same English output through the fallback.
                if (RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpper() == "GB")
                    _currentDictionary = en_GB;
            }
            else if (languageCode == "DE")
            {
                _currentDictionary = de;
            }
            else if (languageCode == "CS")
            {
                _currentDictionary = cs;
            }
            else if (languageCode == "DA")
            {
                _currentDictionary = da;
            }
            else if (languageCode == "EL")
            {
                _currentDictionary = el;
            }
            else if (languageCode == "ES")
            {
                _currentDictionary = es;
            }
            else if (languageCode == "FI")
            {
                _currentDictionary = fi;
            }
            else if (languageCode == "FR")
            {
                _currentDictionary = fr;
            }
            else if (languageCode == "HU")
            {
                _currentDictionary = hu;
            }
            else if (languageCode == "IT")
            {
                _currentDictionary = it;
            }
            else if (languageCode == "JA")
            {
                _currentDictionary = ja;
            }
            else if (languageCode == "KO")
            {
                _currentDictionary = ko;
            }
            else if (languageCode == "NL")
            {
                _currentDictionary = nl;
            }
            else if (languageCode == "NO")
            {
                _currentDictionary = no;
            }
            else if (languageCode == "PL")
            {
                _currentDictionary = pl;
            }
            else if (languageCode == "PT")
            {
                _currentDictionary = pt;
                // Brazil replaces the generic Portuguese table; every other region keeps pt.
                if (RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpper() == "BR")
                    _currentDictionary = pt_BR;
            }
            else if (languageCode == "RU")
            {
                _currentDictionary = ru;
            }
            else if (languageCode == "SV")
            {
                _currentDictionary = sv;
            }
            else if (languageCode == "TH")
            {
                _currentDictionary = th;
            }
            else if (languageCode == "TR")
            {
                _currentDictionary = tr;
            }
            else if (languageCode == "ZH")
            {
                _currentDictionary = zh;
                // The TW region replaces the generic Chinese table; other regions keep zh.
                if (RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpper() == "TW")
                    _currentDictionary = zh_TW;
            }

            // Runs after selection, so it checks the table that was actually chosen.
            CheckIntegrity();
        }
        /// <summary>
        /// Checks the chosen table against the en_GB key set and prints each missing key. Extra
        /// keys are not reported and nothing is thrown, so a missing entry just shows English at
        /// runtime.
        /// </summary>
        internal void CheckIntegrity()
        {
            // With no table, every text falls back to English, so there is nothing to check.
            if (_currentDictionary == null) return;

            // en_GB enthält jeden Text, den das Programm übersetzt
            foreach (string text in en_GB.Keys)
            {
                if (!_currentDictionary.ContainsKey(text))
                    Console.WriteLine("Fehlende Übersetzung: " + text);
            }
        }


        /// <summary>
        /// Looks the text up by exact, case-sensitive key. With de selected, "Installations
        /// completed successfully." becomes "Installationen erfolgreich abgeschlossen.", but a key
        /// that differs by even one character falls back to the input.
        /// </summary>
        public string i18n(string text)
        {
            // Callers pass the install text to string.Format, so each translation of it must keep
            // {0} and contain no other unescaped braces, or Format throws.
            if (_currentDictionary != null && _currentDictionary.ContainsKey(text))
                return _currentDictionary[text];

            return text;
        } //  function i18n ends

        /// <summary>
        /// Each table holds the same four keys as en_GB. Values may move {0} anywhere in the
        /// sentence, because string.Format fills it by index.
        /// </summary>
        private Dictionary<string, string> cs = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimalizujte výkon pomocí EllemexCheck" },
            { "Installations completed successfully.", "Instalace byla úspěšně dokončena." },
            { "Installing {0}... Please wait", "Probíhá instalace {0}... Čekejte prosím." },
            { "Stay updated with Ellemex TuneItUp", "Buďte vždy aktuální s Ellemex TuneItUp" },
        };
        private Dictionary<string, string> da = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimer ydeevnen med EllemexCheck" },
            { "Installations completed successfully.", "Installationer blev fuldført med succes." },
            { "Installing {0}... Please wait", "Installerer {0}... Vent venligst." },
            { "Stay updated with Ellemex TuneItUp", "Hold dig opdateret med Ellemex TuneItUp" },
        };
        /// <summary>
        /// The German install text puts {0} mid-sentence: for ID Foo.Bar it reads "Bitte
        /// warten...Foo.Bar wird installiert."
        /// </summary>
        private Dictionary<string, string> de = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Mit EllemexCheck Leistung optimieren" },
            { "Installations completed successfully.", "Installationen erfolgreich abgeschlossen." },
            { "Installing {0}... Please wait", "Bitte warten...{0} wird installiert." },
            { "Stay updated with Ellemex TuneItUp", "Alles aktuell halten mit ELLEMEX TuneItUp" },
        };
        private Dictionary<string, string> el = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Βελτιστοποιήστε τις επιδόσεις με το EllemexCheck" },
            { "Installations completed successfully.", "Η εγκατάσταση ολοκληρώθηκε με επιτυχία." },
            { "Installing {0}... Please wait", "Γίνεται εγκατάσταση του {0}... Παρακαλώ περιμένετε." },
            { "Stay updated with Ellemex TuneItUp", "Μείνετε ενημερωμένοι με το Ellemex TuneItUp" },
        };
        private Dictionary<string, string> es = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimiza el rendimiento con EllemexCheck" },
            { "Installations completed successfully.", "Las instalaciones se completaron correctamente." },
            { "Installing {0}... Please wait", "Instalando {0}... Por favor, espere." },
            { "Stay updated with Ellemex TuneItUp", "Manténgase actualizado con Ellemex TuneItUp" },
        };
        private Dictionary<string, string> fi = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimoi suorituskyky EllemexCheckillä" },
            { "Installations completed successfully.", "Asennukset on suoritettu onnistuneesti." },
            { "Installing {0}... Please wait", "Asennetaan {0}... Odota hetki." },
            { "Stay updated with Ellemex TuneItUp", "Pysy ajan tasalla Ellemex TuneItUpin avulla" },
        };
        private Dictionary<string, string> fr = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimisez les performances avec EllemexCheck" },
            { "Installations completed successfully.", "Installations terminées avec succès." },
            { "Installing {0}... Please wait", "Installation de {0}... Veuillez patienter." },
            { "Stay updated with Ellemex TuneItUp", "Restez à jour avec Ellemex TuneItUp" },
        };
        /// <summary>
        /// Here {0} starts the sentence, which works the same because only the placeholder index
        /// matters.
        /// </summary>
        private Dictionary<string, string> hu = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimalizálja a teljesítményt a EllemexCheckkel" },
            { "Installations completed successfully.", "A telepítések sikeresen befejeződtek." },
            { "Installing {0}... Please wait", "{0} telepítése folyamatban... Kérjük, várjon." },
            { "Stay updated with Ellemex TuneItUp", "Maradjon naprakész a Ellemex TuneItUp-pal" },
        };
        private Dictionary<string, string> it = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Ottimizza le prestazioni con EllemexCheck" },
            { "Installations completed successfully.", "Installazioni completate con successo." },
            { "Installing {0}... Please wait", "Installazione di {0} in corso... Attendere prego." },
            { "Stay updated with Ellemex TuneItUp", "Rimani aggiornato con Ellemex TuneItUp" },
        };
        private Dictionary<string, string> ja = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "EllemexCheck でパフォーマンスを最適化" },
            { "Installations completed successfully.", "インストールが正常に完了しました。" },
            { "Installing {0}... Please wait", "{0} をインストールしています... しばらくお待ちください。" },
            { "Stay updated with Ellemex TuneItUp", "Ellemex TuneItUp で最新の状態を保ちましょう" },
        };
        private Dictionary<string, string> ko = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "EllemexCheck으로 성능 최적화" },
            { "Installations completed successfully.", "설치가 성공적으로 완료되었습니다." },
            { "Installing {0}... Please wait", "{0} 설치 중... 잠시만 기다려 주십시오." },
            { "Stay updated with Ellemex TuneItUp", "Ellemex TuneItUp으로 최신 상태를 유지하세요" },
        };
        private Dictionary<string, string> nl = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimaliseer prestaties met EllemexCheck" },
            { "Installations completed successfully.", "Installaties succesvol voltooid." },
            { "Installing {0}... Please wait", "{0} wordt geïnstalleerd... Even geduld alstublieft." },
            { "Stay updated with Ellemex TuneItUp", "Blijf up-to-date met Ellemex TuneItUp" },
        };
        /// <summary>
        /// Selected only when the language code is exactly NO; any other code with no branch gets
        /// no table.
        /// </summary>
        private Dictionary<string, string> no = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimaliser ytelsen med EllemexCheck" },
            { "Installations completed successfully.", "Installasjoner fullført." },
            { "Installing {0}... Please wait", "Installerer {0}... Vennligst vent." },
            { "Stay updated with Ellemex TuneItUp", "Hold deg oppdatert med Ellemex TuneItUp" },
        };
        private Dictionary<string, string> pl = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optymalizuj wydajność za pomocą EllemexCheck" },
            { "Installations completed successfully.", "Instalacje zakończone pomyślnie." },
            { "Installing {0}... Please wait", "Instalowanie {0}... Proszę czekać." },
            { "Stay updated with Ellemex TuneItUp", "Bądź na bieżąco z Ellemex TuneItUp" },
        };
        /// <summary>
        /// Used for every Portuguese region except BR.
        /// </summary>
        private Dictionary<string, string> pt = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Otimize o desempenho com EllemexCheck" },
            { "Installations completed successfully.", "Instalações concluídas com sucesso." },
            { "Installing {0}... Please wait", "Instalando {0}... Por favor, aguarde." },
            { "Stay updated with Ellemex TuneItUp", "Mantenha-se atualizado com o Ellemex TuneItUp" },
        };
        private Dictionary<string, string> ru = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Оптимизируйте производительность с помощью EllemexCheck" },
            { "Installations completed successfully.", "Установки успешно завершены." },
            { "Installing {0}... Please wait", "Устанавливается {0}... Пожалуйста, подождите." },
            { "Stay updated with Ellemex TuneItUp", "Будьте в курсе с Ellemex TuneItUp" },
        };
        private Dictionary<string, string> sv = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimera prestandan med EllemexCheck" },
            { "Installations completed successfully.", "Installationer slutförda framgångsrikt." },
            { "Installing {0}... Please wait", "Installerar {0}... Vänligen vänta." },
            { "Stay updated with Ellemex TuneItUp", "Håll dig uppdaterad med Ellemex TuneItUp" },
        };
        private Dictionary<string, string> th = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "เพิ่มประสิทธิภาพด้วย EllemexCheck" },
            { "Installations completed successfully.", "การติดตั้งเสร็จสมบูรณ์เรียบร้อยแล้ว" },
            { "Installing {0}... Please wait", "กำลังติดตั้ง {0}... กรุณารอสักครู่" },
            { "Stay updated with Ellemex TuneItUp", "อัปเดตสถานะล่าสุดด้วย Ellemex TuneItUp" },
        };
        private Dictionary<string, string> tr = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "EllemexCheck ile performansı optimize edin" },
            { "Installations completed successfully.", "Kurulum başarıyla tamamlandı." },
            { "Installing {0}... Please wait", "{0} yükleniyor... Lütfen bekleyin." },
            { "Stay updated with Ellemex TuneItUp", "Ellemex TuneItUp ile güncel kalın" },
        };
        /// <summary>
        /// Generic Chinese table, kept for every region except TW.
        /// </summary>
        private Dictionary<string, string> zh = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "使用 EllemexCheck 优化性能" },
            { "Installations completed successfully.", "安装成功完成。" },
            { "Installing {0}... Please wait", "正在安装 {0}... 请稍候。" },
            { "Stay updated with Ellemex TuneItUp", "保持 Ellemex TuneItUp 最新状态" },
        };
        /// <summary>
        /// Chosen only when the language is ZH and the region is TW.
        /// </summary>
        private Dictionary<string, string> zh_TW = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "使用 EllemexCheck 優化效能" },
            { "Installations completed successfully.", "安裝已成功完成" },
            { "Installing {0}... Please wait", "正在安裝 {0}... 請稍候" },
            { "Stay updated with Ellemex TuneItUp", "透過 Ellemex TuneItUp 保持最新狀態" },
        };
        /// <summary>
        /// Chosen only when the language is PT and the region is BR.
        /// </summary>
        private Dictionary<string, string> pt_BR = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Otimize o desempenho com o EllemexCheck" },
            { "Installations completed successfully.", "Instalações concluídas com sucesso." },
            { "Installing {0}... Please wait", "Instalando {0}... Por favor, aguarde." },
            { "Stay updated with Ellemex TuneItUp", "Mantenha-se atualizado com o Ellemex TuneItUp" },
        };
        /// <summary>
        /// Maps each text to itself. Its key set is the reference that CheckIntegrity compares
        /// other tables against, so a new UI text needs a key here and an entry in every other
        /// table.
        /// </summary>
        private Dictionary<string, string> en_GB = new Dictionary<string, string> {
            { "Optimize performance with EllemexCheck", "Optimize performance with EllemexCheck" },
            { "Installations completed successfully.", "Installations completed successfully." },
            { "Installing {0}... Please wait", "Installing {0}... Please wait" },
            { "Stay updated with Ellemex TuneItUp", "Stay updated with Ellemex TuneItUp" },
        };

    } // Translator ends
} // namespace ends
