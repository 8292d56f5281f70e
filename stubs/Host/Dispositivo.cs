// Stand-in for the MAUI platform's device services (see README): preferences kept in a file,
// app data and cache folders, connectivity, device and display info, browser, clipboard and file
// picker on the console. Installed through the Essentials' internal static setters.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace BotPlusHost;

public static class Dispositivo
{
	public static PantallaHost Pantalla { get; } = new();

	public static void Instala(string carpeta, bool sinInternet, Consola consola)
	{
		Directory.CreateDirectory(carpeta);
		Pon(typeof(Preferences), "SetDefault", new PreferenciasHost(Path.Combine(carpeta, "preferences.json")));
		Pon(typeof(FileSystem), "SetCurrent", new SistemaArchivosHost(carpeta));
		Pon(typeof(Connectivity), "SetCurrent", new ConectividadHost(sinInternet));
		Pon(typeof(DeviceInfo), "SetCurrent", new InfoDispositivoHost());
		Pon(typeof(DeviceDisplay), "SetCurrent", Pantalla);
		Pon(typeof(Browser), "SetDefault", new NavegadorSistemaHost());
		Pon(typeof(Clipboard), "SetDefault", new PortapapelesHost());
		Pon(typeof(FilePicker), "SetDefault", new SelectorArchivosHost(consola));
	}

	static void Pon(Type tipo, string metodo, object valor) =>
		tipo.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new[] { valor });
}

/// <summary>Preferences in a JSON file, so they last between runs.</summary>
sealed class PreferenciasHost : IPreferences
{
	readonly string archivo;
	readonly Dictionary<string, string> valores;

	public PreferenciasHost(string archivo)
	{
		this.archivo = archivo;
		valores = File.Exists(archivo)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(archivo))
			: new Dictionary<string, string>();
	}

	static string Clave(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

	void Guarda()
	{
		lock (valores)
			File.WriteAllText(archivo, JsonSerializer.Serialize(valores));
	}

	public bool ContainsKey(string key, string sharedName = null)
	{
		lock (valores) return valores.ContainsKey(Clave(key, sharedName));
	}

	public void Remove(string key, string sharedName = null)
	{
		lock (valores) valores.Remove(Clave(key, sharedName));
		Guarda();
	}

	/// <summary>
	/// Clear ignores sharedName and empties every stored key, shared or not, unlike MAUI, which
	/// clears only the named container.
	/// </summary>
	public void Clear(string sharedName = null)
	{
		lock (valores) valores.Clear();
		Guarda();
	}

	public void Set<T>(string key, T value, string sharedName = null)
	{
		lock (valores)
		{
			if (value == null) valores.Remove(Clave(key, sharedName));
			else valores[Clave(key, sharedName)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}
		Guarda();
	}

	public T Get<T>(string key, T defaultValue, string sharedName = null)
	{
		string valor;
		lock (valores)
			if (!valores.TryGetValue(Clave(key, sharedName), out valor)) return defaultValue;
		return (T)Convert.ChangeType(valor, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
	}
}

sealed class SistemaArchivosHost : IFileSystem
{
	public SistemaArchivosHost(string carpeta)
	{
		AppDataDirectory = Path.Combine(carpeta, "appdata");
		CacheDirectory = Path.Combine(carpeta, "cache");
		Directory.CreateDirectory(AppDataDirectory);
		Directory.CreateDirectory(CacheDirectory);
	}

	public string CacheDirectory { get; }
	public string AppDataDirectory { get; }

	public static string Paquete(string nombre) => Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", nombre);

	public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Paquete(filename)));
	public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Paquete(filename)));
}

sealed class ConectividadHost : IConnectivity
{
	readonly bool sinInternet;
	public ConectividadHost(bool sinInternet) => this.sinInternet = sinInternet;
	public IEnumerable<ConnectionProfile> ConnectionProfiles => sinInternet ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.Ethernet };
	public NetworkAccess NetworkAccess => sinInternet ? NetworkAccess.None : NetworkAccess.Internet;
	/// <summary>
	/// This event is never raised here, unlike MAUI, where it fires when network access changes.
	/// </summary>
	public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}

sealed class InfoDispositivoHost : IDeviceInfo
{
	public string Model => "Host";
	public string Manufacturer => "BotPlusHost";
	public string Name => Environment.MachineName;
	public string VersionString => Environment.OSVersion.VersionString;
	public Version Version => Environment.OSVersion.Version;
	public DevicePlatform Platform => DevicePlatform.Create("Linux");
	public DeviceIdiom Idiom => DeviceIdiom.Phone;
	public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>The screen: portrait at start; Gira turns it and raises MainDisplayInfoChanged.</summary>
public sealed class PantallaHost : IDeviceDisplay
{
	public bool KeepScreenOn { get; set; }
	/// <summary>
	/// The screen is a fixed 1080x1920 at density 2.5 that only Gira changes, unlike MAUI, which
	/// reports the real display.
	/// </summary>
	public DisplayInfo MainDisplayInfo { get; private set; } = new(1080, 1920, 2.5, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
	public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

	public void Gira(DisplayOrientation orientacion)
	{
		bool apaisada = orientacion == DisplayOrientation.Landscape;
		MainDisplayInfo = new DisplayInfo(apaisada ? 1920 : 1080, apaisada ? 1080 : 1920, 2.5, orientacion,
			apaisada ? DisplayRotation.Rotation90 : DisplayRotation.Rotation0);
		MainDisplayInfoChanged?.Invoke(this, new DisplayInfoChangedEventArgs(MainDisplayInfo));
	}
}

/// <summary>The system browser: prints the address it is asked to open.</summary>
sealed class NavegadorSistemaHost : IBrowser
{
	/// <summary>
	/// Opens nothing and always reports success, unlike MAUI, which launches the system browser.
	/// </summary>
	public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
	{
		Console.WriteLine($"BROWSER: {uri.AbsoluteUri}");
		return Task.FromResult(true);
	}
}

/// <summary>The clipboard: keeps the text and prints it.</summary>
sealed class PortapapelesHost : IClipboard
{
	string texto;
	public bool HasText => !string.IsNullOrEmpty(texto);
	public event EventHandler<EventArgs> ClipboardContentChanged;

	public Task SetTextAsync(string text)
	{
		texto = text;
		Console.WriteLine($"CLIPBOARD: {text}");
		ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
		return Task.CompletedTask;
	}

	public Task<string> GetTextAsync() => Task.FromResult(texto);
}

/// <summary>The file picker: asks for a path on the console; an empty line cancels.</summary>
sealed class SelectorArchivosHost : IFilePicker
{
	readonly Consola consola;
	public SelectorArchivosHost(Consola consola) => this.consola = consola;

	public async Task<FileResult> PickAsync(PickOptions options = null)
	{
		string ruta = (await consola.Pregunta($"PICK: {options?.PickerTitle} (path, empty to cancel)")).Trim();
		// Every picked file is labelled application/zip whatever its type, and PickOptions file
		// types are ignored, unlike MAUI's picker, which filters by them.
		return ruta == "" ? null : new FileResult(Path.GetFullPath(ruta), "application/zip");
	}

	public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
	{
		var uno = await PickAsync(options);
		return uno == null ? Array.Empty<FileResult>() : new[] { uno };
	}
}
