/*
 * Drives the RegClass plug-in through HostSession, one fresh session and temporary folder per
 * test, checking what it prints, which licence dialogs it shows, and what it does to the support
 * path, the TRUSTEDPATHS system variable and the main menu file. The licence library here refuses
 * every checkout, so a session with a licence file takes the refusal path and one without takes
 * the no-file path. Assertions on Output search all console text since Start, not just the last
 * command's.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class LandClassTests
    {
        /// <summary>
        /// The licence library splits this on spaces and lists product l4ad-pro, version 1.0,
        /// expiry 31-dec-2030 from the third to fifth words.
        /// </summary>
        private const string Licence = "LICENSE vendor l4ad-pro 1.0 31-dec-2030 1 CUSTOMER Acme Survey\n";

        [Fact]
        public void Start_without_licence_file_shows_the_no_file_dialog_and_stays_unlicensed()
        {
            // The single OK answers the no-file dialog raised during Start; Assert.Single also
            // fails if any other licence dialog appeared.
            using (var host = new HostSession().Answer(DialogResult.OK).Start())
            {
                Assert.Contains("No valid Land4LT license file found.", Assert.Single(host.Dialogs));
                host.Run("(CheckLicense)");
                // EndsWith checks the last printed value, the result of the LISP call.
                Assert.EndsWith("-1", host.Output.Trim());
            }
        }

        [Fact]
        public void Start_with_licence_file_is_refused_and_shows_the_error_dialog()
        {
            // Called with Create so the local application data folder exists before the plug-in
            // writes its log there; the returned path is not needed.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
            using (var host = new HostSession(Licence).Answer(DialogResult.OK).Start())
            {
                // The network-error text follows from the refused checkout, whose status is
                // NoServer.
                Assert.Contains("Probably network error", Assert.Single(host.Dialogs));
                Assert.True(File.Exists(Path.Combine(host.Folder, "land4.lic")));
                string log = File.ReadAllText(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Land4LT427Log.txt"));
                // The expected line carries only the first word after CUSTOMER as the company.
                Assert.Contains("current path: " + host.Folder + "; fileName: land4.lic; company: Acme" + System.Environment.NewLine, log);
            }
        }

        [Fact]
        public void Opened_drawing_gets_the_plugin_folder_on_support_path_and_trusted_paths()
        {
            using (var host = new HostSession().Start())
            {
                // Both values show the plug-in folder appended after a semicolon, so "support"
                // becomes "support;" plus the folder.
                Assert.Equal("support;" + host.Folder, host.SupportPath);
                Assert.Equal(";" + host.Folder, host.Get("TRUSTEDPATHS"));
            }
        }

        [Fact]
        public void Cadsta_document_init_hides_cadsta_toolbars_and_unloads_an_unlicensed_land4_menu()
        {
            using (var host = new HostSession())
            {
                string cadsta = Path.Combine(host.Folder, "cadstaelements.cuix");
                File.WriteAllLines(cadsta, new[] { "toolbar CADSTA \"Draw\"" });
                // The main menu names a land4dk partial that is never created, so only its name
                // drives the unload.
                File.WriteAllLines(host.MainMenu, new[] { "partial " + cadsta, "partial " + host.Folder + "\\land4dk.cuix" });
                host.Start().Run("CADSTADOCINIT");

                Assert.Contains("(command \"_toolbar\" \"CADSTA \\\"Draw\\\"\" \"_hide\")(princ) ", host.Output);
                Assert.Contains("_.menuunload LAND4DK ", host.Output);
                Assert.DoesNotContain("land4dk", File.ReadAllText(host.MainMenu));
            }
        }

        [Fact]
        public void Cuiload_of_the_land4_menu_without_licence_checks_the_licence_and_unloads_it()
        {
            // Two answers: one for the no-file dialog at Start and one for the licence check that
            // CUILOAD triggers, hence two recorded dialogs.
            using (var host = new HostSession().Answer(DialogResult.OK, DialogResult.OK).Start().Run("CADSTADOCINIT"))
            {
                File.WriteAllLines(host.MainMenu, new[] { "partial " + host.Folder + "\\land4se.cuix" });
                host.Run("CUILOAD");

                Assert.Equal(2, host.Dialogs.Length);
                Assert.Contains("can't be loaded due to a problem with a license file", host.Output);
                Assert.Contains("_.menuunload LAND4SE ", host.Output);
            }
        }

        [Fact]
        public void Cuiload_of_the_land4_menu_below_version_24_unloads_it()
        {
            using (var host = new HostSession().Start())
            {
                File.WriteAllLines(host.MainMenu, new[] { "partial " + host.Folder + "\\land4de.cuix" });
                // "23.1s" is below version 24, so MENULOAD must unload the land4de menu.
                host.Set("ACADVER", "23.1s");
                host.Run("CADSTADOCINIT", "MENULOAD");

                Assert.Contains("can be loaded into AutoCAD 2022 or higher", host.Output);
                Assert.Contains("_.menuunload LAND4DE ", host.Output);
            }
        }

        [Fact]
        public void Menuunload_after_startup_removes_the_support_path_and_trusted_path()
        {
            using (var host = new HostSession().Start())
            {
                // Unloading after CUILOAD must remove exactly the entries added at start, leaving
                // the original "support".
                host.Run("CADSTADOCINIT", "CUILOAD", "MENUUNLOAD");

                Assert.Equal("support", host.SupportPath);
                Assert.DoesNotContain(host.Folder, (string)host.Get("TRUSTEDPATHS"));
            }
        }

        [Fact]
        public void Menuunload_removes_the_plugin_folder_as_the_first_support_path_entry()
        {
            using (var host = new HostSession().Start())
            {
                // With the folder first there is no leading semicolon to match, and the result
                // must still be just "support".
                host.SupportPath = host.Folder + ";support";
                host.Run("CADSTADOCINIT", "CUILOAD", "MENUUNLOAD");

                Assert.Equal("support", host.SupportPath);
            }
        }

        [Fact]
        public void Cancelled_cadsta_init_saves_a_new_drawing_as_and_an_opened_one_with_qsave()
        {
            using (var host = new HostSession().Start())
            {
                // Start opens Drawing1.dwg with an empty second argument while OPEN passes the
                // name twice; the first cancel expects SAVEAS and the second qsave.
                host.Run("CADSTAINIT ^C");
                Assert.Contains("(command \"_.SAVEAS\" \"\" \"\")", host.Output);

                host.Run("OPEN site.dwg", "CADSTAINIT ^C");
                Assert.Contains("(command \"_qsave\")(princ) ", host.Output);
            }
        }

        [Fact]
        public void Unloadlic_deletes_the_licence_file_and_licdata_says_there_is_no_licence()
        {
            using (var host = new HostSession(Licence).Start())
            {
                host.Run("UNLOADLIC", "LICDATA");

                Assert.False(File.Exists(Path.Combine(host.Folder, "land4.lic")));
                // No answers are queued, so each dialog is closed with OK; the message is expected
                // in the second one recorded.
                Assert.Contains("There is no valid license.", host.Dialogs[1]);
            }
        }

        [Fact]
        public void Quit_detaches_the_document_handlers()
        {
            using (var host = new HostSession().Start())
            {
                // After QUIT the session still runs lines, so clearing TRUSTEDPATHS and opening a
                // drawing shows whether any handler still re-adds the folder.
                host.Run("QUIT");
                host.Set("TRUSTEDPATHS", "");
                host.Run("OPEN after.dwg");

                Assert.Equal("", host.Get("TRUSTEDPATHS"));
            }
        }
    }
}
