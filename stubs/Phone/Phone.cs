// Stand-in for the phone that runs the client app: it plays the Xamarin.Forms platform (platform
// services, system resources, alerts, and IImageManager saving into a folder), creates App,
// prints the current page's buttons, labels and images as text, and clicks the button the user
// names. It does the platform's part and nothing of the app's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TWClientApp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneStandIn
{
    public static class Phone
    {
        public static readonly List<string> Alerts = new List<string>();

        /// <summary>
        /// Makes the platform, points the app's Dropbox storage at dropboxUrl and folder, saves
        /// images into saveFolder, and creates the app.
        /// </summary>
        public static App Start(string dropboxUrl, string folder, string saveFolder, string token)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            ImageManager.Folder = saveFolder;
            DependencyService.Register<IImageManager, ImageManager>();
            DropBoxStorage.ApiUrl = DropBoxStorage.ContentUrl = dropboxUrl;
            DropBoxStorage.Folder = folder;
            DropBoxStorage.AccessToken = token;
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, alert) =>
            {
                lock (Alerts)
                    Alerts.Add(alert.Title + ": " + alert.Message);
                Console.WriteLine("ALERT " + alert.Title + ": " + alert.Message + " [" + alert.Cancel + "]");
                alert.SetResult(false);
            });
            var app = new App();
            app.MainPage.IsPlatformEnabled = true;
            return app;
        }

        public static void Main(string[] args)
        {
            App app = Start(args[0], args[1], args[2], args.Length > 3 ? args[3] : "");
            Console.WriteLine("Type a button's text (and its number where several share it) to click it, Enter to show the page, quit to end.");
            Show(app.MainPage);
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                string[] words = line.Trim().Split(' ');
                int number;
                bool numbered = words.Length > 1 && int.TryParse(words.Last(), out number);
                string text = numbered ? string.Join(" ", words.Take(words.Length - 1)) : line.Trim();
                if (text.Length > 0)
                {
                    Button button = Buttons(app.MainPage).Where(b => b.Text == text)
                        .ElementAtOrDefault(numbered ? int.Parse(words.Last()) - 1 : 0);
                    if (button == null)
                        Console.WriteLine("No button " + line);
                    else
                        ((IButtonController)button).SendClicked();
                    Thread.Sleep(1000);
                }
                Show(app.MainPage);
            }
        }

        static void Show(Page page)
        {
            Console.WriteLine("----");
            foreach (string line in Describe(page))
                Console.WriteLine(line);
        }

        static IEnumerable<Element> Elements(Element element)
        {
            yield return element;
            IEnumerable<Element> children = element is ContentPage page ? new[] { page.Content }
                : element is ScrollView scroll ? new[] { scroll.Content }
                : element is Layout<View> layout ? layout.Children.ToArray() : new View[0];
            foreach (Element child in children.Where(c => c != null))
                foreach (Element inner in Elements(child))
                    yield return inner;
        }

        public static IEnumerable<Button> Buttons(Page page)
        {
            return Elements(page).OfType<Button>();
        }

        /// <summary>
        /// The page as text: a line a button, label or image, buttons of the same text numbered.
        /// </summary>
        public static List<string> Describe(Page page)
        {
            var lines = new List<string>();
            var counts = new Dictionary<string, int>();
            foreach (Element element in Elements(page))
            {
                if (element is Button button)
                {
                    counts[button.Text] = counts.TryGetValue(button.Text, out int n) ? n + 1 : 1;
                    lines.Add("[" + button.Text + (counts[button.Text] > 1 ? " " + counts[button.Text] : "") + "]");
                }
                else if (element is Label label)
                    lines.Add(label.Text);
                else if (element is Image image)
                    lines.Add("image: " + Picture(image.Source));
            }
            return lines;
        }

        static string Picture(ImageSource source)
        {
            var streamSource = source as StreamImageSource;
            if (streamSource == null)
                return "none";
            Stream stream = streamSource.Stream(CancellationToken.None).Result;
            var data = new MemoryStream();
            stream.CopyTo(data);
            if (stream.CanSeek)
                stream.Position = 0;
            using (MD5 md5 = MD5.Create())
                return data.Length + " bytes, md5 " + BitConverter.ToString(md5.ComputeHash(data.ToArray())).Replace("-", "").Substring(0, 8);
        }
    }

    public class ImageManager : IImageManager
    {
        public static string Folder;

        public Task SaveImage(string name, byte[] data)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, name), data);
            Console.WriteLine("saved " + Path.Combine(Folder, name));
            return Task.CompletedTask;
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => "Console";

        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Run(async () =>
            {
                do
                    await Task.Delay(interval);
                while (callback());
            });
        }

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    class TimerTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => SendSignals(), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
        }
    }
}
