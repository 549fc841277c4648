// Stands in for the phone's Xamarin.Forms platform: runs the app on one main loop in a console,
// prints the page shown as text and takes the user's taps as commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EasyWeather;
using EasyWeather.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsoleHost;

public class Host : SynchronizationContext, IPlatformServices, IIsolatedStorageFile, IDeserializer, ISystemResourcesProvider
{
    static readonly DataContractSerializer Serializer = new(typeof(Dictionary<string, object>));
    readonly BlockingCollection<Action> queue = new();
    readonly Thread mainThread = Thread.CurrentThread;
    readonly string folder;
    int running;
    App? app;
    Page? shown;
    AlertArguments? alert;

    public static void Main()
    {
        OpenWeatherMap.BaseUrl = Environment.GetEnvironmentVariable("OPENWEATHERMAP_URL") ?? OpenWeatherMap.BaseUrl;
        var host = new Host(Environment.GetEnvironmentVariable("EASYWEATHER_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".easyweather"));
        for (string? line = "", screen; (screen = host.Do(line)) != null;)
        {
            Console.Write(screen);
            line = Console.ReadLine() ?? "quit";
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
        }
    }

    public Host(string folder)
    {
        this.folder = Directory.CreateDirectory(folder).FullName;
        OnMainLoop(() =>
        {
            Device.PlatformServices = this;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<IDeserializer>(this);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => alert = args);
            app = new App();
            app.SendStart();
            var navigation = (NavigationPage)app.MainPage;
            navigation.Pushed += (sender, e) => Show(navigation.CurrentPage);
            navigation.Popped += (sender, e) => Show(navigation.CurrentPage);
            Show(navigation.CurrentPage);
            return true;
        });
    }

    void Show(Page page)
    {
        shown?.SendDisappearing();
        shown = page;
        page.IsPlatformEnabled = true;
        page.SendAppearing();
    }

    public string? Do(string line)
    {
        var command = line.Split(' ', 2);
        var text = command.Length > 1 ? command[1] : "";
        var page = (ContentPage)shown!;
        var views = Views(page.Content).ToList();
        return OnMainLoop(() =>
        {
            switch (command[0])
            {
                case "type":
                    views.OfType<Entry>().ToList().ForEach(entry => entry.Text = text);
                    break;
                case "tap":
                    views.OfType<Button>().Where(button => button.Text == text).ToList().ForEach(button => button.SendClicked());
                    page.ToolbarItems.Where(item => item.Text == text).ToList().ForEach(item => ((IMenuItemController)item).Activate());
                    break;
                case "pick":
                    views.OfType<Picker>().ToList().ForEach(picker => picker.SelectedItem = text);
                    break;
                case "yes":
                case "no":
                    var answered = alert;
                    alert = null;
                    answered?.SetResult(command[0] == "yes");
                    break;
                case "back":
                    app!.MainPage.SendBackButtonPressed();
                    break;
                case "quit":
                    app!.SendSleep();
                    return false;
            }
            return true;
        }) ? Screen() : null;
    }

    bool OnMainLoop(Func<bool> command)
    {
        var caller = Current;
        SetSynchronizationContext(this);
        try
        {
            var goOn = command();
            while (alert == null && (queue.Count > 0 || running > 0) && queue.TryTake(out var action, 30000))
            {
                action();
            }
            return goOn;
        }
        finally
        {
            SetSynchronizationContext(caller);
        }
    }

    static IEnumerable<View> Views(View view)
    {
        return new[] { view }.Concat(view is Layout<View> layout ? layout.Children.SelectMany(Views) : Enumerable.Empty<View>());
    }

    string Screen()
    {
        var page = (ContentPage)shown!;
        var screen = new StringBuilder($"== {page.Title} ==\n");
        screen.AppendLine(string.Join(" ", page.ToolbarItems.Select(item => $"[{item.Text}]")));
        foreach (var view in Views(page.Content))
        {
            switch (view)
            {
                case Label label:
                    screen.AppendLine(label.Text);
                    break;
                case Entry entry:
                    screen.AppendLine($"[{entry.Text}___]");
                    break;
                case Button button:
                    screen.AppendLine($"[{button.Text}]");
                    break;
                case Picker picker:
                    screen.AppendLine(string.Join(" ", picker.Items.Select(item => (item == (string)picker.SelectedItem ? "(x) " : "( ) ") + item)));
                    break;
                case Image image:
                    screen.AppendLine($"<image {(image.Source as UriImageSource)?.Uri}>");
                    break;
                case AdView:
                    screen.AppendLine("<ad>");
                    break;
                case ListView list:
                    var groups = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < groups.Count; i++)
                    {
                        var group = groups.GetGroup(i);
                        screen.AppendLine("-- " + ((TextCell)group.HeaderContent).Text);
                        foreach (ViewCell cell in group)
                        {
                            screen.AppendLine("   " + string.Join("  ", Views(cell.View).OfType<Label>().OrderBy(Grid.GetColumn).Select(label => label.Text)));
                        }
                    }
                    break;
            }
        }
        if (alert != null)
        {
            screen.AppendLine($"!! {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
        }
        return screen.ToString();
    }

    public override void Post(SendOrPostCallback callback, object? state) => queue.Add(() => callback(state));
    public override void OperationStarted() => Interlocked.Increment(ref running);
    public override void OperationCompleted() => Interlocked.Decrement(ref running);

    public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
    public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
    /// <summary>
    /// The phone platforms return a working ticker, but this stub throws, so anything driven by
    /// Ticker, such as Forms animations, fails here.
    /// </summary>
    public Ticker CreateTicker() => throw new NotSupportedException();
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    public string GetMD5Hash(string input) => GetHash(input);
    /// <summary>
    /// This stub gives 14 for every named font size, whatever size or element is asked for; the
    /// phone platforms return a size that differs by NamedSize.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
    public Color GetNamedColor(string name) => Color.Default;
    public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
    public IIsolatedStorageFile GetUserStoreForApplication() => this;
    public void OpenUriAction(Uri uri) => Console.WriteLine($"<open {uri}>");
    public string RuntimePlatform => "Console";
    public void QuitApplication() { }
    /// <summary>
    /// This stub always gives an empty, zero-sized request, where the phone platforms measure the
    /// native control.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new();

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        Timer? timer = null;
        timer = new Timer(_ => queue.Add(() => { if (!callback()) timer!.Dispose(); }), null, interval, interval);
    }

    string InFolder(string path) => Path.Combine(folder, path);
    string PropertiesFile => InFolder("properties.xml");
    public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(InFolder(path)));
    public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(InFolder(path)));
    public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(InFolder(path)));
    public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(InFolder(path)));
    public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);
    public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(InFolder(path), mode, access, share));

    /// <summary>
    /// This stub gives an empty dictionary, so the Device.Styles keys that the phone platforms fill
    /// with styles resolve to nothing here.
    /// </summary>
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();

    public Task<IDictionary<string, object>> DeserializePropertiesAsync()
    {
        if (!File.Exists(PropertiesFile))
        {
            return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
        }
        using var file = File.OpenRead(PropertiesFile);
        return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(file)!);
    }

    public Task SerializePropertiesAsync(IDictionary<string, object> properties)
    {
        using var file = File.Create(PropertiesFile);
        Serializer.WriteObject(file, new Dictionary<string, object>(properties));
        return Task.CompletedTask;
    }
}
