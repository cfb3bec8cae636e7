using System.Windows;

namespace Fentetia.Pcee.Editor
{
    public partial class App : Application
    {
        public App()
            : base()
        {
            Common.ProgramHelper.InitializeCultures();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // With no gateway, the error has been shown and the application is shutting down.
            var gateway = Common.ProgramHelper.InitializeAndVerifyVersion();
            if (gateway == null)
            {
                return;
            }

            new EditorViewDS1PC(new EditorViewModel(gateway)).Show();
        }
    }
}
