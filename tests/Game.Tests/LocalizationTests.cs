/*
 * Checks that the game's strings follow the device language. Language sets LANG and reloads
 * LocalizationManager, then restores the earlier value on Dispose, so each test's language is
 * undone at the end of its using scope. The last test scans the source for every string id the
 * game asks for and adds the ids built at run time. It then requires each id in both en.xml and
 * ru.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The device language (LANG) until disposed; the game's strings are loaded again for it.</summary>
    sealed class Language : IDisposable
    {
        /// <summary>
        /// Captured when the object is built, before the constructor changes LANG. If LANG was
        /// unset this is null, and setting null removes the variable again.
        /// </summary>
        readonly string old = Environment.GetEnvironmentVariable("LANG");

        public Language(string lang) => Set(lang);

        public void Dispose() => Set(old);

        static void Set(string lang)
        {
            Environment.SetEnvironmentVariable("LANG", lang);
            // Initialize runs after LANG is set, so the strings are read for the new value.
            LocalizationManager.Initialize();
        }
    }

    public class LocalizationTests
    {
        /// <summary>
        /// Single throws when no Text, or more than one, has a path ending in the given suffix, so
        /// an ambiguous path fails the test.
        /// </summary>
        static string Text(string path) => GameObject.FindObjectsOfType<Text>().Single(t => t.transform.path.EndsWith(path)).text;

        [Theory]
        [InlineData("ru_RU.UTF-8", "Да", "Нет", "Банковская ячейка", "Смотреть видео", "+ сек", "vk")]
        [InlineData("en_US.UTF-8", "Yes", "No", "Safe deposit box", "Watch video", "+ sec", "fb")]
        public void LabelsAndTheSocialButtonFollowTheLanguage(string lang, string yes, string no, string safe, string watch, string city, string social)
        {
            using var language = new Language(lang);
            // Five launches are expected to bring up the rate screen, whose yes and no labels are
            // read below.
            using var t = TestGame.AfterTutorial(s => s.launches = 5);
            var windows = t.Game.WindowManager;
            windows.ShowWindow(windows.GetWindow<ShowVideoWindow>());
            windows.ShowWindow(windows.GetWindow<AchievementWindow>());
            t.Player.Frames(2);

            Assert.True(windows.GetWindow<RateScreen>().gameObject.activeSelf);
            Assert.Equal((yes, no), (Text("RateScreen/yes"), Text("RateScreen/no")));
            Assert.Equal(safe, Text("bucket/bucket_name"));
            Assert.Equal(watch, Text("ShowVideoWindow/watch"));
            Assert.Equal(city, GameObject.FindObjectsOfType<TextMesh>().Single(m => m.name == "city_label").text);
            var share = windows.GetWindow<AchievementWindow>().transform.Find("share");
            // Exactly one child of share may be active, and it must be the social button for the
            // language.
            Assert.Equal(new[] { social }, Enumerable.Range(0, share.childCount).Select(share.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name));
            Assert.False(t.Logged("No such localization string"));
        }

        [Theory]
        [InlineData("ru_RU.UTF-8", "russian", "Да")]
        [InlineData("uk_UA.UTF-8", "russian", "Да")]
        [InlineData("be_BY.UTF-8", "russian", "Да")]
        [InlineData("de_DE.UTF-8", "english", "Yes")]
        [InlineData("", "english", "Yes")]
        public void RussianUkrainianAndBelarusianDevicesGetRussian(string lang, string language, string yes)
        {
            using var l = new Language(lang);
            Assert.Equal(language, LocalizationManager.GetLanguage());
            Assert.Equal(yes, LocalizationManager.GetString("y"));
            Assert.Equal(language == "russian", LocalizationManager.UseVk());
        }

        [Fact]
        public void EveryIdTheGameAsksForIsInBothFiles()
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binary to the folder holding Game.sln. If no folder does,
            // Parent becomes null and the loop throws.
            while (!File.Exists(Path.Combine(root.FullName, "Game.sln")))
                root = root.Parent;
            var src = Path.Combine(root.FullName, "src");
            var ids = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories).SelectMany(file =>
            {
                var code = File.ReadAllText(file);
                // Literal ids in GetString(...) (ids built with + are listed below), and the ids the settings
                // rows hand to FillSettingsCell.
                var args = Regex.Matches(code, @"GetString\(([^)]*)\)").Select(m => m.Groups[1].Value).Where(a => !a.Contains('+'))
                    .Concat(Regex.Matches(code, @"FillSettingsCell\(([^;]*)\);").Select(m => m.Groups[1].Value));
                // Every quoted string inside a kept argument is an id, so GetString("y") yields y
                // and one FillSettingsCell call can add several.
                return args.SelectMany(a => Regex.Matches(a, "\"([^\"]+)\"").Select(m => m.Groups[1].Value));
            }).ToList();
            Assert.Contains("reset_tap", ids);

            var data = GameDataLoader.getGameData();
            ids.AddRange(data.billUpgrades.Concat(data.passiveUpgrades).Concat(data.safeUpgrades).Select(u => u.stringID));
            ids.AddRange(data.achievements.Values.SelectMany(a => new[] { a.nameStringId, a.descriptionStringId }));
            // These ids are built by code. There are seven, first_congrats_0 to first_congrats_6,
            // and each donate sku X adds donate_x_title, donate_x_text and donate_x_desc.
            ids.AddRange(Enumerable.Range(0, 7).Select(i => "first_congrats_" + i));
            var skus = (string[])typeof(TableButtons).GetField("donateSkus", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ids.AddRange(skus.SelectMany(s => new[] { "_title", "_text", "_desc" }.Select(p => "donate_" + s.ToLower() + p)));

            foreach (var lang in new[] { "en", "ru" })
            {
                var file = XDocument.Load(Path.Combine(src, "Resources", "localization", lang + ".xml"));
                var have = file.Root.Elements().Select(e => (string)e.Attribute("id")).ToHashSet();
                // Missing ids are prefixed with the file's language, so a failure lists every gap
                // in both files.
                Assert.Empty(ids.Distinct().Where(id => !have.Contains(id)).Select(id => lang + ": " + id));
            }
        }
    }
}
