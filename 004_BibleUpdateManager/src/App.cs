/*
 * Application entry point that builds the WPF application, sets MainWindow.xaml as its startup
 * window and runs the message loop until the application shuts down.
 */
using System;
using System.Windows;
using Bible.Common;
using System.Diagnostics;

namespace Bible.UpdateManager {
    public class App : System.Windows.Application {

        #region AUTO-GENERATED CODE. DO NOT MODIFY UNLESS YOU ABSOLUTELY HAVE TO!

        [System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            // Blocks until the application shuts down, so Main returns only after that.
            app.Run();
        }

        #endregion


    }
}
