/*
 * View model for a bootstrap window that downloads an installer package and a setup program, shows
 * progress, and then runs the setup. Download starts a background connectivity monitor, then
 * fetches the .msi and the .exe through HttpHelper.HttpDownloadAsync, restarting from the first
 * file after any failure. It finally calls Install and closes the main window. downloadObject is
 * the cancellation link shared by the close command and both downloads, and downloadProgress and
 * downloadStatus raise PropertyChanged for binding.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;

namespace WebFlashHub
{
    public class MainWindowViewModel : PropertyChangeBase
    {
        private readonly static string DOWNLOAD_LINK = Properties.Settings.Default.DownloadLink;

        #region Public
        public int downloadProgress
        {
            private set
            {
                _downloadProgress = value;
                OnPropertyChanged(nameof(downloadProgress));
            }
            get
            {
                return _downloadProgress;
            }
        }

        public string downloadStatus
        {
            private set
            {
                _downloadStatus = value;
                OnPropertyChanged(nameof(downloadStatus));
            }
            get
            {
                return _downloadStatus;
            }
        }
        #endregion

        #region Command
        public RelayCommand closeCmd { private set; get; }
        #endregion

        private HttpHelper.DownloadEventObject downloadObject = new HttpHelper.DownloadEventObject();
        private int _downloadProgress = 0;
        private string _downloadStatus = null;


        public MainWindowViewModel() : base()
        {
            InitCommands();
        }

        private void InitCommands()
        {
            closeCmd = new RelayCommand(OnClose);
        }

        /// <summary>
        /// Cancels any running download first and waits briefly so the download can stop before the
        /// window closes.
        /// </summary>
        private async void OnClose(object obj)
        {
            downloadObject.Cancel();
            await Task.Delay(100);
            Close();
        }

        private void Close()
        {
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// Creates the folder under the roaming application-data directory on first use, so callers
        /// can write into it straight away.
        /// </summary>
        public static string GetLocalPath()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string localPath = Path.Combine(appDataPath, "MelriRiaFlashHub");
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }
            return localPath;
        }

        /// <summary>
        /// Writes both files into the same local folder, then starts setup.exe from it. If either
        /// array is null, nothing is written or run; errors while writing or starting are shown in
        /// a message box instead of thrown.
        /// </summary>
        private async Task Install(byte[] msiData, byte[] exeData)
        {
            if (msiData == null || exeData == null)
                return;
            try
            {
                var localPath = GetLocalPath();
                var msiPath = Path.Combine(localPath, "PortalHubSetup.msi");
                File.WriteAllBytes(msiPath, msiData);
                await Task.Delay(100);
                var exePath = Path.Combine(localPath, "setup.exe");
                File.WriteAllBytes(exePath, exeData);
                await Task.Delay(100);
                Process process = new Process();
                Console.WriteLine("install: " + exePath);
                ProcessStartInfo startInfo = new ProcessStartInfo(exePath);
                process.StartInfo = startInfo;
                process.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens a small request to a fixed endpoint; any exception, such as a DNS or connection
        /// failure, counts as offline.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://google.com/generate_204"))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Polls connectivity about every 200 ms in a thread-pool loop with no exit. The window is
        /// captured here on the UI thread because status updates must go through its Dispatcher.
        /// </summary>
        public void CheckConnection()
        {
            Console.WriteLine("Check connection");
            var currentWindow = Application.Current.MainWindow;
            Task.Run(async () =>
            {
                while (true)
                {
                    if (!CheckForInternetConnection())
                    {
                        Console.WriteLine("FAIL");
                        numberLoadConnection += 1;
                        // Over successive failures the dot count cycles 1, 2, 3, 4, 0, so the
                        // status grows from "Lost connection." to four dots and then shows none.
                        numberLoadConnection = numberLoadConnection % 5;
                        currentWindow.Dispatcher.Invoke(() =>
                        {
                            downloadStatus = "Lost connection" + new string('.', numberLoadConnection);
                        });
                    }
                    else
                    {
                        Console.WriteLine("OK");
                        numberLoadConnection = 0;
                    }
                    await Task.Delay(200);
                }
            });
        }

        private int numberLoadConnection = 0;
        public async void Download()
        {
            Console.WriteLine("Download");
            CheckConnection();
            downloadStatus = "Downloading";
            downloadObject.Reset();
            byte[] msiData = null;
            byte[] exeData = null;
            do
            {
                string msi_file_url = Path.Combine(DOWNLOAD_LINK, "PortalHubSetup.msi");
                msiData = await HttpHelper.HttpDownloadAsync(msi_file_url, (received_bytes, total_bytes) =>
                {
                    // The .msi fills 0 to 70 percent of the bar. Example: 50 of 200 bytes gives 50
                    // * 70 / 200 = 17 with integer division. When the length is unknown, total is
                    // 0, so progress stays at 0.
                    long progress = total_bytes > 0 ? received_bytes * 70 / total_bytes : 0;
                    downloadStatus = string.Format("Downloading {0}%", progress);
                    downloadProgress = (int)progress;
                }, downloadObject);
                // A failed or cancelled .msi download waits 100 ms and repeats the loop, which
                // starts again from the .msi.
                if (msiData == null || downloadObject.canceled)
                {
                    await Task.Delay(100);
                    continue;
                }
                string exe_file_url = Path.Combine(DOWNLOAD_LINK, "setup.exe");
                exeData = await HttpHelper.HttpDownloadAsync(exe_file_url, (received_bytes, total_bytes) => 
                {
                    // The .exe fills the remaining 70 to 100 percent: 100 of 400 bytes gives 100 *
                    // 30 / 400 + 70 = 77.
                    long progress = (total_bytes > 0 ? received_bytes * 30 / total_bytes : 0) + 70;
                    downloadStatus = string.Format("Downloading {0}%", progress);
                    downloadProgress = (int)progress;
                }, downloadObject);
                if (exeData == null || downloadObject.canceled)
                {
                    await Task.Delay(100);
                    continue;
                }
                break;

            } while (true);

            await Install(msiData, exeData);
            Close();
        }
    }
}
