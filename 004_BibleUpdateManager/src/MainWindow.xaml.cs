/*
 * Installs update packages found in a folder whose path is passed as the first command-line
 * argument. Once the window has loaded, it moves each zip file from that folder into the
 * application root folder and extracts it there. Each extracted .msi file is installed silently by
 * msiexec, one at a time, and each zip and msi is then deleted. The progress bar advances twice
 * per zip, and the window closes when every zip is done or when no argument was given. Any failure
 * stops the remaining zips and shows the error message, leaving the window open.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using Bible.Common;

namespace Bible.UpdateManager {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        public MainWindow() {
            Title = Bible.UpdateManager.Properties.Resources.UpdateManagerWindowTitle;
            InitializeComponent();
            // The bar stays indeterminate until the zip files have been counted.
            _progressBar.IsIndeterminate = true;
        }

        #region

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Background priority lets the window render before the work starts. The work runs on
            // the UI thread, so DoEvents is called to refresh the bar and text while it runs.
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                (Action)(() => {
                    try {
                        _progressBar.Value = 0;
                        _progressBar.Maximum = 10;
                        _txtProgressText.Text = "...";

                        CommonFunctions.DoEvents();

                        string strOutputFolderPath = CommonFunctions.GetApplicationRootFolder();

                        string[] args = System.Environment.GetCommandLineArgs();
                        if (args.Length > 1) {
                            // Blocks the UI thread for three seconds before the folder is read.
                            Thread.Sleep(3000);

                            _progressBar.IsIndeterminate = false;

                            string[] all_zip_files = System.IO.Directory.GetFiles(args[1], "*.zip");
                            _progressBar.Value = 0;
                            // Example: three zip files give a Maximum of 6. Each zip adds one step
                            // before it is moved and one after its cleanup.
                            _progressBar.Maximum = all_zip_files.Length * 2; // move zip file + extract zip file

                            foreach (string s in all_zip_files) {
                                string file_name = System.IO.Path.GetFileName(s);
                                string file_path = System.IO.Path.Combine(strOutputFolderPath, file_name);
                                try {
                                    _txtProgressText.Text = file_name;
                                    _progressBar.Value += 1;
                                    CommonFunctions.DoEvents();

                                    // Extraction reads the zip from the root folder and writes its
                                    // contents to that same folder.
                                    File.Move(s, file_path);

                                    Collection<string> coll_extracted_files = ZipCompression.ExtractZipFile(file_path, null, strOutputFolderPath);
                                    // The comparison ignores case, so "setup.MSI" matches too.
                                    var coll_msi_package = coll_extracted_files.Where(f => ".msi".Equals(System.IO.Path.GetExtension(f), StringComparison.OrdinalIgnoreCase));
                                    if (coll_msi_package != null && coll_msi_package.Count() > 0) {
                                        foreach (string msi_file in coll_msi_package) {
                                            System.Diagnostics.Process pr = new System.Diagnostics.Process();
                                            pr.StartInfo.FileName = msi_file;

                                            string log_file = System.IO.Path.ChangeExtension(msi_file, "msi_install.log");

                                            // ChangeExtension turns "a.msi" into
                                            // "a.msi_install.log". /l* writes the full log there,
                                            // and /q runs the install without UI.
                                            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("msiexec", "/i \"" + msi_file + "\" /" + "l*" + " \"" + log_file + "\" /q");
                                            psi.WorkingDirectory = System.IO.Path.GetDirectoryName(msi_file);
                                            psi.UseShellExecute = false;

                                            pr.StartInfo = psi;
                                            pr.Start();
                                            // Waiting here makes each install finish before the
                                            // next msi starts and before the zip is deleted.
                                            pr.WaitForExit();

                                            // cleanup
                                            try { File.Delete(msi_file); }
                                            catch { }
                                        }
                                    }

                                    // Deleting the zip is the point where the second progress step
                                    // for this file is counted.
                                    File.Delete(file_path);
                                    _progressBar.Value += 1;
                                }
                                catch {
                                    // cleanup

                                    try { File.Delete(file_path); }
                                    catch { }

                                    // Rethrowing skips the remaining zips and the Close call, and
                                    // the outer handler reports the error.
                                    throw;
                                }
                            }
                        }

                        // Also reached at once when no folder argument was passed.
                        this.Close();
                    }
                    catch (Exception ex) {
                        MessageBox.Show(this, ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }));
        }

        #endregion
    }
}
