/*
 * Connects a hosted web page to the device. When the web view navigates to an address containing a
 * botplusapp/ command, the navigation is cancelled and the command is answered natively. Each
 * answer goes back by evaluating JavaScript that assigns a window variable and then calls a window
 * function by name. Session and settings are kept in Preferences (Username, Token, idProvincia,
 * OpcionBusqueda, DateDB and the New* database keys): the settings handler writes them, and the
 * user-variable builder reads them for every reply. Data queries run against local SQLite stores
 * through DBClass, and the stored province is turned into a region number that selects regional
 * groupings and prices. The database check compares the local bbddinfo.json timestamp with the one
 * announced by the remote service and routes to DownloadPage when a download is needed; it runs
 * after each successful login, and once per page instance when index.html loads with a stored
 * user.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using System.Net;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using BotPlusApp.Models;
using BotPlusApp.AccesoDB;
using SQLite;
using SQLitePCL;
using System.Net.Http;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Graphics;
using System.IO;
using System.Numerics;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System.IO.Compression;

namespace BotPlusApp;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Set the first time build/index.html is reached with a stored user, so that branch starts
    /// CheckDatabase at most once per page instance. A successful doLogin in Configuracion calls
    /// CheckDatabase without looking at this flag.
    /// </summary>
    private bool iniciadoIndex = false;

    /// <summary>
    /// Hands the hardware back button to the page by calling its global atras function. Returning
    /// true tells MAUI the press has been handled, so the system's own back action is not taken
    /// here. The script task is not awaited, so the method returns before the script runs.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {            
        string jsfunc = $"window['atras']();";
        botplusView.EvaluateJavaScriptAsync(jsfunc);
        return true;
    }
    // BOTPLUS_URL_AUTENTICACION points the service at another address (such as the server
    // stand-in on this machine); the default is the service's own.
    string URLAutenticacion = Environment.GetEnvironmentVariable("BOTPLUS_URL_AUTENTICACION") ?? "https://botplusweb.example/api/botplusapi/login/";

    /// <summary>
    /// Province names in a fixed order. A stored idProvincia is a 1-based index into this array: id
    /// 1 reads Provincias[0] and id 52 reads the last entry. ProvCCAA must keep the same order and
    /// length.
    /// </summary>
    private string[] Provincias = { "Araba/Álava", "Albacete",	"Alicante",	"Almería",	"Ávila",	"Badajoz",	"Baleares",	"Barcelona",	"Burgos",	"Cáceres",	"Cádiz",	"Castellón",	
                                    "Ciudad Real",	"Córdoba",	"Coruña, A",	"Cuenca",	"Girona",	"Granada",	"Guadalajara",	"Gipuzkoa",	"Huelva",	"Huesca",	"Jaén",	"León",
                                    "Lleida", "La Rioja", "Lugo", "Madrid",	"Málaga",	"Murcia",	"Navarra", "Ourense", "Asturias", "Palencia", "Las Palmas", "Pontevedra", "Salamanca",
                                    "Tenerife",	"Cantabria", "Segovia",	"Sevilla",	"Soria",	"Tarragona", "Teruel", "Toledo",	"Valencia", "Valladolid", "Bizkaia", "Zamora", "Zaragoza",
                                    "Ceuta", "Melilla" }; // 52

    /// <summary>
    /// Region names, indexed 1-based by the values in ProvCCAA. The same number is the nivel that
    /// ConsultaBBDD passes to grouping and price queries. For example, 5 reads CCAA[4] "Canarias",
    /// and 18 and 19 read the last two entries.
    /// </summary>
    private string[] CCAA = {   "Andalucía", "Aragón", "Asturias", "Baleares", "Canarias", "Cantabria", "Castilla La Mancha", "Castilla y León", "Cataluña", "Comunidad Valenciana", "Extremadura", 
                                "Galicia", "Madrid", "Murcia", "Navarra", "País Vasco", "La Rioja", "Ceuta", "Melilla" }; // 19

    /// <summary>
    /// Region number for each province, in Provincias order, each between 1 and 19. Worked example:
    /// idProvincia 28 reads Provincias[27] "Madrid" and ProvCCAA[27] 13, and CCAA[12] is "Madrid".
    /// idProvincia 1 gives 16, "País Vasco".
    /// </summary>
    private int[] ProvCCAA = { 16, 7, 10, 1, 8, 11, 4, 9, 8, 11, 1, 10, 7, 1, 12, 7, 9, 1, 7, 16, 1, 2, 1, 8, 9, 17, 12, 13, 1, 14, 15, 12, 3, 8, 5, 12, 8, 5, 6, 8, 1, 8, 9, 2, 7, 10, 8, 16, 8, 2, 18, 19 };

    /// <summary>
    /// The handler is subscribed before InitWebView starts, so display changes reach
    /// CambioDeOrientacion from construction on. The task returned by InitWebView is discarded, so
    /// the constructor returns without waiting for it.
    /// </summary>
    public MainPage()
	{
		InitializeComponent();

        DeviceDisplay.Current.MainDisplayInfoChanged += CambioDeOrientacion;
        InitWebView();

    }

    /// <summary>
    /// Makes the same call as the first step of CambioDeOrientacion. The guard on
    /// window['onChangeDeviceOrientation'] keeps the script from throwing when the page defines no
    /// such handler.
    /// </summary>
    void AvisaCambioDeOrientacion()
    {
        if (botplusView != null)
        {
            string jsfunc = $"if (window['onChangeDeviceOrientation']) window['onChangeDeviceOrientation']();";
            botplusView.EvaluateJavaScriptAsync(jsfunc);
        }
    }

    /// <summary>
    /// On every display change the page's orientation handler runs first, and then the status bar
    /// colour follows the new orientation. Landscape clears the colour to null; any other
    /// orientation, portrait included, sets the purple hex colour.
    /// </summary>
    void CambioDeOrientacion(object sender, DisplayInfoChangedEventArgs e)
    {
        if (botplusView != null)
        {
            string jsfunc = $"if (window['onChangeDeviceOrientation']) window['onChangeDeviceOrientation']();";
            botplusView.EvaluateJavaScriptAsync(jsfunc);
        }
        if (DeviceDisplay.Current.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
        {
            botPlusStatusBar.StatusBarColor = null;
        }
        else
        {
            botPlusStatusBar.StatusBarColor = Color.FromHex("#81509A");
        }
    }

    /// <summary>
    /// The presence of bbddinfo.json in the app data folder is the only test for an installed
    /// database; the .db files are not checked. Without that JSON file, CheckDatabase treats the
    /// install as having no database.
    /// </summary>
    private bool HayBBDD()
    {
        string filename = "bbddinfo.json";
        string filepath = Path.Combine(FileSystem.Current.AppDataDirectory, filename);
        return File.Exists(filepath);
    }

    private async Task InitWebView()
    {
    }

    /// <summary>
    /// Routes every navigation the web view starts. Matching uses IndexOf &gt; 0, so a marker may
    /// appear anywhere except position 0. Branches are tried in order and the first match wins.
    /// Command addresses are cancelled so the page does not move, and they are answered
    /// asynchronously with the task discarded. quit and build/index.html are not cancelled.
    /// </summary>
    void WebViewNavigation(object sender, WebNavigatingEventArgs e)
    {
        if (e.Url.IndexOf("botplusapp/doLogin") > 0 || e.Url.IndexOf("botplusapp/logOut") > 0 || e.Url.IndexOf("botplusapp/setConf") > 0 ||
            e.Url.IndexOf("botplusapp/setOpcionBusqueda") > 0 || e.Url.IndexOf("botplusapp/checkUser") > 0)
        {
            e.Cancel = true;
            // Any exception inside Configuracion stays in the discarded task. The page then gets
            // no reply and no onConfigure or onLogin callback.
            _ = Configuracion(e);
        }
        else if (e.Url.IndexOf("botplusapp/quit") > 0)
        {
            CerrarApp();
        }
        else if (e.Url.IndexOf("botplusapp/consultaDDBB") > 0)
        {
            e.Cancel = true;
            // Query commands go to ConsultaBBDD with its task discarded. A failure there, such as
            // a non-numeric argument, only means the page's callback is never called.
            _ = ConsultaBBDD(e);
        }
        else if (e.Url.IndexOf("botplusapp/refreshDateDB") > 0)
        {
            e.Cancel = true;
            // Pushes the stored database date into window.dataBaseDate and then calls
            // DatabaseDateUpdated. CheckDatabase stores that date from bbddinfo.json; an empty
            // string is sent if no date has been stored yet.
            string DateDB = Preferences.Get("DateDB", "");
            string jsEnvioDateDB = $"window['dataBaseDate'] = '{DateDB}'; window['DatabaseDateUpdated']()";
            botplusView.EvaluateJavaScriptAsync(jsEnvioDateDB);

        }
        else if (e.Url.IndexOf("botplusapp/abreURL") > 0)
        {
            e.Cancel = true;
            _ = AbreURL(e);
        }
        else if (e.Url.IndexOf("build/index.html") > 0)
        {
            // Defaults when nothing is stored: empty user and token, province 0 (no region) and
            // search option 1. Configuracion and ConsultaBBDD read the same keys with the same
            // defaults, so these must stay in step.
            string user = Preferences.Get("Username", "");
            int idProv = Preferences.Get("idProvincia", 0);
            int opcionBusqueda = Preferences.Get("OpcionBusqueda", 1);
            string token = Preferences.Get("Token", "");

            // Without a stored user, no database check runs here; it runs after a successful
            // doLogin instead. The flag keeps a reload of index.html from repeating the download
            // or update prompts.
            if (user != "" && !iniciadoIndex)
            {
                iniciadoIndex = true;
                CheckDatabase();
            }
            string datedb = Preferences.Get("DateDB", "");
            // The user variable is sent on every index.html navigation, logged in or not, so the
            // page always receives window.user and its onConfigure or onLogin callback along with
            // the stored database date.
            string jsfunc = construyeJSUserVariable(user, idProv, token, opcionBusqueda, 0, "", datedb);
            botplusView.EvaluateJavaScriptAsync(jsfunc);
        }
    }

    void CerrarApp()
    {
        // Asks the running MAUI application to quit. It is used for the quit command and for every
        // path in CheckDatabase where no database can be obtained.
        Microsoft.Maui.Controls.Application.Current.Quit();
    }

    /// <summary>
    /// Breadth-first walk of the app data folder. The list grows while it is iterated and the loop
    /// re-reads Count, so each subdirectory appended is visited in turn. Every file named exactly
    /// db.db, at any depth, is deleted, and other files are left alone.
    /// </summary>
    void LimpiaBBDD_EDoctores()
    {
        var dir = new DirectoryInfo(FileSystem.Current.AppDataDirectory);
        var list = new List<DirectoryInfo>();
        list.Add(dir);
        for (int i = 0; i < list.Count; i++)
        {
            var node = list[i];
            var directories = node.GetDirectories();

            list.AddRange(directories.ToList());

            foreach (FileInfo f in node.GetFiles("*.*"))
            {
                if (f.Name == "db.db")
                {
                    File.Delete(f.FullName);
                }
            }
        }        
    }

    /// <summary>
    /// Declared async void, so callers cannot await it or observe its exceptions; both callers
    /// start it and carry on. Network access is sampled before the remote query, and that sample
    /// decides which dialog appears when no database is installed.
    /// </summary>
    private async void CheckDatabase()
    {          
        var accessType = Connectivity.Current.NetworkAccess;
        var newdbInfo = await GetNewDatabaseInfo();
        // Caches the announced database details for the download step. URL, timestamp (as text)
        // and date are always overwritten. LogDescarga is written as "S" or "N" only when the
        // service sent a value, so an absent flag keeps the earlier setting. UrlLog is removed
        // when the service sends null or an empty string.
        if (newdbInfo != null)
        {
            Microsoft.Maui.Storage.Preferences.Set("NewDBURL", newdbInfo.URL);
            Microsoft.Maui.Storage.Preferences.Set("NewTimeStamp", newdbInfo.Timestamp.ToString());
            Microsoft.Maui.Storage.Preferences.Set("NewDateDB", newdbInfo.Fecha);
            if (newdbInfo.LogDescarga != null )
            {
                if (newdbInfo.LogDescarga.Value)
                {
                    Microsoft.Maui.Storage.Preferences.Set("LogDescarga", "S");
                } else
                {
                    Microsoft.Maui.Storage.Preferences.Set("LogDescarga", "N");
                }
            }
            if (newdbInfo.UrlLogDescarga != null && newdbInfo.UrlLogDescarga != "")
            {
                Microsoft.Maui.Storage.Preferences.Set("UrlLog", newdbInfo.UrlLogDescarga);
            } else
            {
                Microsoft.Maui.Storage.Preferences.Remove("UrlLog");
            }
        }
        // With no local bbddinfo.json, stray db.db files are deleted first. The app cannot
        // continue without a database, so every path from here either navigates to DownloadPage or
        // quits: declining the download quits, and having no internet shows an alert and then
        // quits.
        if (!HayBBDD())
        {
            LimpiaBBDD_EDoctores();
            if (accessType == NetworkAccess.Internet)
            {
                bool answer = await DisplayAlert("¿Descargar la BBDD de BOTPLUS App ahora?", "Es necesario descargar la BBDD para utilizar la aplicación. Debido al tamaño de la misma (70Mb), puede incurrir en un coste dependiendo de su tarifa de datos móviles, por lo que es recomendable que realice la descarga cuando disponga de una conexión WiFi. ¿Desea realizar la descarga ahora?.", "Sí. Descargar ahora", "No. Salir de la aplicación");
                if (answer)
                {
                    // GoToAsync is not awaited, so the method ends right after the navigation
                    // starts.
                    Shell.Current.GoToAsync("DownloadPage");
                }
                else
                {
                    CerrarApp();
                }
            }
            else
            {
                await DisplayAlert("Sin acceso a Internet", $"Es necesario descargar la BBDD para utilizar la Aplicación. Vuelva a intentarlo cuando disponga de conexión.", "Salir de la aplicación");
                CerrarApp();
            }
        } else
        {
            // When a database is installed, its date is published to Preferences so that later
            // refreshDateDB replies and user-variable scripts carry it.
            var dbInfo = GetCurrentDatabaseInfo();
            Preferences.Set("DateDB", dbInfo.Fecha);
            if (dbInfo != null)
            {
                //Signal the need to update
                if (newdbInfo != null && dbInfo.Timestamp < newdbInfo.Timestamp)
                {
                    // An update is offered only when the service answered and its timestamp is
                    // strictly greater. For example, local 100 and remote 120 offers an update;
                    // equal timestamps, or no answer from the service, show nothing. The device
                    // must then be accepted by CheckDeviceUser, and if that call gets no reply, no
                    // dialog appears at all.
                    BotPlusAppCheckDeviceResponse checkResp = await CheckDeviceUser();
                    if (checkResp != null)
                    {                                                
                        // With Estado 0, any service message is shown first and then the download
                        // is offered; declining leaves the current database in use. Any other
                        // Estado shows the service message plus an instruction to log in again
                        // from the settings page.
                        if (checkResp.Estado == 0)
                        {
                            if (checkResp.Mensaje != "" && checkResp.Mensaje != null)
                            {
                                await DisplayAlert("Información importante", checkResp.Mensaje, "Aceptar");
                            }
                            bool answer = await DisplayAlert("¿Actualizar la BBDD de BOTPLUS App ahora?", "Existe una nueva Base de datos. Debido al tamaño de la misma (70Mb aprox.), puede incurrir en un coste dependiendo de su tarifa de datos móviles, por lo que \u00A0es recomendable que realice la descarga cuando disponga de una conexión WiFi. ¿Desea realizar la descarga ahora?.", "Sí. Descargar ahora", "No. En otro momento");
                            if (answer)
                            {
                                Shell.Current.GoToAsync("DownloadPage");
                            }
                        } else
                        {
                            await DisplayAlert("No se puede actualizar la Base de datos", $"{checkResp.Mensaje}\nPara registrar el dispositivo, deberá acceder a la página de configuración, pulsar sobre 'Cambiar usuario' y volver a identificarse. ", "Aceptar");
                        }
                    }
                }
            }
        }             
    }

    /// <summary>
    /// Rebuilds a DatabaseInfo from the local JSON using Newtonsoft. Each key that is present is
    /// converted, and each absent key leaves the property at its default. The method returns null
    /// only when the file is absent; malformed JSON makes JObject.Parse throw to the caller.
    /// </summary>
    private DatabaseInfo GetCurrentDatabaseInfo()
    {
        //Lee bbddinfo.json y rellena el Objeto
        //Recupera un objeto de tipo DatabaseInfo
        String filename = "bbddinfo.json";
        string filepath = Path.Combine(FileSystem.Current.AppDataDirectory, filename);
        if (File.Exists(filepath))
        {
            var jsonStr = File.ReadAllText(filepath);
            JObject json = JObject.Parse(jsonStr);
            DatabaseInfo dbInfo = new DatabaseInfo();
            if (json != null)
            {
                if (json["Timestamp"] != null)
                {
                    dbInfo.Timestamp = Convert.ToInt64(json["Timestamp"]);
                }
                if (json["DatabaseSize"] != null)
                {
                    dbInfo.DatabaseSize = Convert.ToInt32(json["DatabaseSize"]);
                }
                if (json["Fecha"] != null)
                {
                    dbInfo.Fecha = Convert.ToString(json["Fecha"]);
                }
                if (json["ZipSize"] != null)
                {
                    dbInfo.ZipSize = Convert.ToInt32(json["ZipSize"]);
                }
                if (json["URL"] != null)
                {
                    dbInfo.URL = Convert.ToString(json["URL"]);
                }
            }
            return dbInfo;
        }
        return null;
    }

    /// <summary>
    /// Asks the remote service for its newest database description. The endpoint name is appended
    /// directly to URLAutenticacion, so that base must end with a slash. A new HttpClient is
    /// created and disposed on each call.
    /// </summary>
    private async Task<DatabaseInfo> GetNewDatabaseInfo()
    {
        using var client = new HttpClient();
        try
        {
            var url = URLAutenticacion + "BotPlusAppLastDatabase";
            var response = await client.GetAsync(url);
            var responseStr = await response.Content.ReadAsStringAsync();
            // The body is deserialized regardless of status code. Any exception from the request,
            // from reading the body or from parsing it ends in the catch below.
            return System.Text.Json.JsonSerializer.Deserialize<DatabaseInfo>(responseStr);
        } catch (Exception e)
        {
            // No answer from the service: null, so the stored database info is kept.
            return null;
        }            
    }

    /// <summary>
    /// Posts the stored user, the token and a description of the device as form fields.
    /// CheckDatabase reads Estado and Mensaje from the reply. ValidaUsuario sends the same field
    /// set with Password in place of Token. Any exception returns null, which CheckDatabase treats
    /// as no answer.
    /// </summary>
    private async Task<BotPlusAppCheckDeviceResponse> CheckDeviceUser()
    {
        string plataforma = GetPlatformAsString(DeviceInfo.Current.Platform);
        string token = Preferences.Get("Token", "");
        var user = Preferences.Get("Username", "");
        var values = new Dictionary<string, string>
            {
                { "Username", user },
                { "Token", token },
                { "Plataforma", plataforma },
                { "Fabricante", DeviceInfo.Current.Manufacturer },
                { "Modelo", DeviceInfo.Current.Model },
                { "Nombre", DeviceInfo.Current.Name }
            };

        var content = new FormUrlEncodedContent(values);
        using var client = new HttpClient();

        try
        {
            var url = URLAutenticacion + "BotPlusAppCheckDevice";
            var response = await client.PostAsync(url, content);
            var responseString = await response.Content.ReadAsStringAsync();

            return System.Text.Json.JsonSerializer.Deserialize<BotPlusAppCheckDeviceResponse>(responseString);
        }
        catch (Exception e)
        {
            return null;
        }

    }

    /// <summary>
    /// Handles the five settings commands. Every path ends by sending the user variable, including
    /// unknown parameters, wrong part counts and failed logins, so the page always gets its
    /// onConfigure or onLogin callback with the current state. estado and mensaje stay 0 and empty
    /// unless a login attempt gets a reply.
    /// </summary>
    private async Task Configuracion(WebNavigatingEventArgs e)
    {        
            string user = Preferences.Get("Username", "");
            int idProv = Preferences.Get("idProvincia", 0);
            int opcionBusqueda = Preferences.Get("OpcionBusqueda", 1);
            string token = Preferences.Get("Token", "");
            string mensaje = "";
            int estado = 0;
            e.Cancel = true;
            
            // Parts are separated by "&": index 0 is the command address and later indexes are its
            // arguments. For example, an address ending in botplusapp/doLogin&u1&p1 splits into
            // three parts, giving login u1 and password p1.
            string[] splitted = e.Url.Split("&");
            if (e.Url.IndexOf("botplusapp/doLogin") > 0  )
            {
                // doLogin recibe como parámetros
                // userLogin = login
                // passLogin = pass
                if (splitted.Length == 3)
                {
                    // Splitting happens before URL-decoding, so an & encoded as %26 stays inside
                    // its own part. Both values are then decoded and trimmed.
                    string ulogin = WebUtility.UrlDecode(splitted[1]).Trim();
                    string plogin = WebUtility.UrlDecode(splitted[2]).Trim();
                    BotPlusUserLoginResponse info = await ValidaUsuario(ulogin, plogin);
                    if (info != null)
                    {
                        estado = info.Status;
                        // Status 0 means success: the login and token are stored and the database
                        // check starts without being awaited, so the reply below already carries
                        // the new user and token. Any other status passes the service message to
                        // the page. A null reply leaves estado at 0 and the user unchanged.
                        if (info.Status == 0)
                        {
                            user = ulogin;
                            token = info.Token;
                            Preferences.Set("Username", user);
                            Preferences.Set("Token", token);
                            CheckDatabase();
                        }
                        else
                        {
                            mensaje = info.Mensaje;
                        }
                    }
                }
            }
            else if (e.Url.IndexOf("botplusapp/logOut") > 0)
            {
                // Logging out stores empty strings rather than removing the keys. An empty
                // Username is what the index.html branch treats as having no user.
                user = "";
                token = "";
                Preferences.Set("Username", user);
                Preferences.Set("Token", token);
            }
            else if (e.Url.IndexOf("botplusapp/setConf") > 0)
            {
                // setConf expects exactly two parts; for example, &28 stores province 28. A value
                // that does not parse keeps the current id, which is still written back. When the
                // reply is built, CompletaProvincia maps any id outside 1–52 to 0.
                if (splitted.Length == 2)
                {
                    int res;
                    if (Int32.TryParse(splitted[1], out res))
                    {
                        idProv = res;
                    }
                    Preferences.Set("idProvincia", idProv);
                }
            }
            else if (e.Url.IndexOf("botplusapp/setOpcionBusqueda") > 0)
            {
                // Follows the same pattern for the search option, which MedsByName later passes to
                // the name search. The default when nothing is stored is 1.
                if (splitted.Length == 2)
                {
                    int res;
                    if (Int32.TryParse(splitted[1], out res))
                    {
                        opcionBusqueda = res;
                    }
                    Preferences.Set("OpcionBusqueda", opcionBusqueda);
                }
            }
            else if (e.Url.IndexOf("botplusapp/checkUser") > 0)
            {
            }
            // The reply script is awaited here, so an exception from it stays in this method's
            // task along with any earlier one.
            string datedb = Preferences.Get("DateDB", "");
            string jsfunc = construyeJSUserVariable(user, idProv, token, opcionBusqueda, estado, mensaje, datedb);
            await botplusView.EvaluateJavaScriptAsync(jsfunc);            
    }

    /// <summary>
    /// Opens a document link from the page in the system browser. The address is the second
    /// &amp;-separated part, URL-decoded. With no internet, an alert is shown and nothing opens.
    /// </summary>
    private async Task AbreURL(WebNavigatingEventArgs e)
    {
                e.Cancel = true;
                string[] splitted = e.Url.Split("&");
                if (splitted.Length >= 2)
                {                    
                    if (Connectivity.Current.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet) {
                        await DisplayAlert("Sin acceso a Internet", "Para visualizar el documento es necesario tener acceso a Internet.", "Aceptar");
                    } else { 
                        string phrase = WebUtility.UrlDecode(splitted[1]);
                        // Links under /AEMPS/ or /Datacom/ whose extension is .gif, .jpg, .jpeg or
                        // .png (in any case) get a full/ folder inserted before the file name. For
                        // example, .../AEMPS/img/a.png becomes .../AEMPS/img/full/a.png. Other
                        // links open unchanged.
                        if (phrase.IndexOf("/AEMPS/") > 0 || phrase.IndexOf("/Datacom/") > 0) { 
                            String ext = Path.GetExtension(phrase);
                            var nombreArchivo = Path.GetFileName(phrase);
                            if (ext.ToLower() == ".gif" || ext.ToLower() == ".jpg" || ext.ToLower() == ".png" || ext.ToLower() == ".jpeg")
                            {
                                phrase = phrase.Substring(0, phrase.Length - nombreArchivo.Length)+"full/"+nombreArchivo;                            
                            }
                        }
                        // new Uri requires an absolute address; a relative one throws, and because
                        // the task is discarded, nothing opens and no alert is shown.
                        Uri uri = new Uri(phrase);
                        await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                        return;
                    }
                }
    }

    /// <summary>
    /// Answers data queries. After the command, the address carries the handler name, the name of
    /// the window variable to fill, and then the arguments. For example,
    /// consultaDDBB&amp;GetFicha&amp;v1&amp;123&amp;13 asks for record 123 at regional level 13.
    /// Only non-empty JSON is sent back, so an unknown name, too few parts or a missing record in
    /// the Get... cases leaves the page without a callback.
    /// </summary>
    private async Task ConsultaBBDD(WebNavigatingEventArgs e)
    {
            e.Cancel = true;
            string[] splitted = e.Url.Split("&");
            if (splitted.Length >= 3)
            {
                string fn = splitted[1];
                string parametros = splitted[2];
                string resjson = "";
                int idProv = Preferences.Get("idProvincia", 0);
                // The user's region number is 0 without a province, and otherwise ProvCCAA[idProv
                // - 1]; for example, province 28 gives 13. It drives the regional grouping
                // lookups, their titles and the flag passed to GetMedsByAgrupHomo.
                int nivel = 0; if (idProv>0) nivel = ProvCCAA[idProv - 1];
                switch (fn)
                {
                    case "MedsByName":
                        {
                            if (splitted.Length > 3)
                            {
                                // Only this search phrase is URL-decoded. Every other argument is
                                // used as it arrives, so numeric ones must be plain digits:
                                // Convert.ToInt32 throws otherwise, and the query ends without a
                                // reply.
                                string phrase = WebUtility.UrlDecode(splitted[3]).Trim();
                                int optBusqueda = Preferences.Get("OpcionBusqueda", 1);
                                List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsBInicio(phrase, optBusqueda).ToList();
                                // The name search is sent back with an empty title, unlike the
                                // other list cases.
                                resjson = JsonConvert.SerializeObject(new ConjuntoResultados { Resultados = res, Titulo = "" });
                            }
                            break;
                        }
                    case "MedsFormaFarma":
                        {
                            if (splitted.Length > 3)
                            {
                                int idFF = Convert.ToInt32(splitted[3]);
                                List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsByFF(idFF).ToList();
                                ConjuntoResultados conj = new ConjuntoResultados();
                                var ff = DBClass.GetFormaFarma(idFF);
                                conj.Resultados = res;
                                // The title is built from the looked-up form's name, and the
                                // laboratory case below builds its title the same way from Nombre.
                                conj.Titulo = "Medicamentos con forma farmacéutica " + ff.Formafarmaceutica;
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsLaboratorio":
                        {
                            if (splitted.Length > 3)
                            {
                                int idLab = Convert.ToInt32(splitted[3]);
                                List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsByLab(idLab).ToList();
                                ConjuntoResultados conj = new ConjuntoResultados();
                                var lab = DBClass.GetLaboratorio(idLab);
                                conj.Resultados = res;
                                conj.Titulo = "Medicamentos del laboratorio " + lab.Nombre;
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsAgrupacionAuto":
                        {
                            if (splitted.Length > 3)
                            {
                                string cod = splitted[3];
                                // Reads the grouping for this code at the user's region level.
                                // With nivel 0 this is the national grouping, the same one
                                // MedsAgrupacionNac reads.
                                AgrupacionHomogenea agrup = DBClass.GetAgrupacionByCod(cod, nivel);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (agrup != null)
                                {
                                    if (nivel == 5 || nivel == 6 || nivel == 10) { 
                                        // For regions 5, 6 and 10 a second grouping is read at
                                        // level 100 + nivel (for example 105). When there is one,
                                        // its prices override or complete the regional ones before
                                        // anything is sent to the page.
                                        AgrupacionHomogenea agrupNac = DBClass.GetAgrupacionByCod(cod, 100+nivel);
                                        // Worked example with regional PVPMenor 5, regional
                                        // PVPMasBajo 4 and second-grouping PVPMenor 3. For nivel 6
                                        // the result is PVPMenor 4 and PVPMasBajo 3, because the
                                        // regional lowest price moves up first. For nivel 5 the
                                        // result is PVPMenor 5 and PVPMasBajo 3. The literals move
                                        // the same way.
                                        if ((nivel == 5 || nivel == 6) && agrupNac != null)
                                        {
                                            if (nivel == 6)
                                            {
                                                agrup.PVPMenor = agrup.PVPMasBajo;
                                                agrup.LiteralPMenor = agrup.LiteralPMasBajo;
                                            }
                                            agrup.PVPMasBajo = agrupNac.PVPMenor;
                                            agrup.LiteralPMasBajo = agrupNac.LiteralPMenor;
                                        };
                                        if (nivel == 10 && agrupNac != null)
                                        {
                                            // For nivel 10, only groupings whose name contains one
                                            // of these three substrings (case-sensitive) take the
                                            // second grouping's PVPMenor and its literal;
                                            // PVPMasBajo is kept as it was.
                                            if (agrup.Nombre.IndexOf("SILDENAFILO") >= 0 || agrup.Nombre.IndexOf("VARDENAFILO") >= 0 || agrup.Nombre.IndexOf("TADALAFILO") >= 0)
                                            {
                                                agrup.PVPMenor = agrupNac.PVPMenor;
                                                agrup.LiteralPMenor = agrupNac.LiteralPMenor;
                                            }
                                        };
                                    }
                                    // The boolean is true only for regions 5, 18 and 19. When a
                                    // region is set, the title is prefixed with its CCAA name; for
                                    // example, nivel 13 gives "Agrupación homogénea Madrid ...".
                                    // Both prices and both literals go back in the Aux fields. If
                                    // no grouping is found, an empty result set is still sent.
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsByAgrupHomo(agrup.IdAgrup, nivel == 5 || nivel == 18 || nivel == 19).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Agrupación homogénea " + (nivel > 0 ? CCAA[nivel - 1] + " " : "") + agrup.Nombre;
                                    conj.AuxDbl = agrup.PVPMenor;
                                    conj.AuxDbl2 = agrup.PVPMasBajo;
                                    conj.AuxStr = agrup.LiteralPMenor;
                                    conj.AuxStr2 = agrup.LiteralPMasBajo;
                                }
                                resjson = JsonConvert.SerializeObject(conj); 
                            }
                            break;
                        }
                    case "MedsAgrupacionNac":
                        {
                            if (splitted.Length > 3)
                            {
                                string cod = splitted[3];
                                // Reads the national grouping (level 0), but the boolean for the
                                // product list still follows the user's region, as it does in
                                // MedsAgrupacionAuto.
                                AgrupacionHomogenea agrup = DBClass.GetAgrupacionByCod(cod,0);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (agrup != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsByAgrupHomo(agrup.IdAgrup, nivel == 5 || nivel == 18 || nivel == 19).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Agrupación homogénea " + agrup.Nombre;
                                    conj.AuxDbl = agrup.PVPMenor;
                                    conj.AuxDbl2 = agrup.PVPMasBajo;
                                    conj.AuxStr = agrup.LiteralPMenor;
                                    conj.AuxStr2 = agrup.LiteralPMasBajo;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "PActivosAF":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAF = Convert.ToInt32(splitted[3]);
                                ActividadFarmacologica af = DBClass.GetActividad(idAF);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (af != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetPAsByActividad(idAF).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Principios activos con actividad " + af.Descripcion;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsAnalisis":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAnalisis = Convert.ToInt32(splitted[3]);
                                CodigoValor analisis = DBClass.GetAnalisisById(idAnalisis);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (analisis != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = new List<ResultadoBusquedaBoPlusApp>();
                                    List<ResultadoBusquedaBoPlusApp> resPAs = DBClass.GetPAsByAnalisis(idAnalisis).ToList();
                                    res.AddRange(resPAs);
                                    // Results are built in a fixed order: the active ingredients
                                    // linked to the analysis, then the medicines and then the Aso
                                    // entries that contain any of them. With no linked
                                    // ingredients, the two later queries receive an empty id list.
                                    List<ResultadoBusquedaBoPlusApp> resMeds = DBClass.GetMedsConAlgunPA (resPAs.Select(pa => (int)pa.Id).ToList()).ToList();
                                    res.AddRange(resMeds);
                                    List<ResultadoBusquedaBoPlusApp> resAsos = DBClass.GetAsosConAlgunPA(resPAs.Select(pa => (int)pa.Id).ToList()).ToList();
                                    res.AddRange(resAsos);
                                    conj.Resultados = res;
                                    conj.Titulo = "Medicamentos y principios activos que interfieren con " + analisis.Valor;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsConPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                FichaPASimple pa = DBClass.GetFichaPASimple(idPA);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (pa != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsConPA(idPA).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Contiene " + pa.NombreCompleto + " en su composición ";
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsConAso":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                FichaASOSimple aso = DBClass.GetFichaAsoSimple(idAso);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (aso != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsConAso(idAso).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Contiene " + aso.NombreCompleto + " en su composición ";
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsIndicados":
                        {
                            if (splitted.Length > 3)
                            {
                                int idEnfermedad = Convert.ToInt32(splitted[3]);
                                Patologia enfermedad = DBClass.GetPatologia(idEnfermedad);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (enfermedad != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsIndicados(idEnfermedad).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Indicados para " + enfermedad.Enfermedad;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }

                    case "MedsContraindicados":
                        {
                            if (splitted.Length > 3)
                            {
                                int idEnfermedad = Convert.ToInt32(splitted[3]);
                                Patologia enfermedad = DBClass.GetPatologia(idEnfermedad);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (enfermedad != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsContraindicados(idEnfermedad).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Contraindicados en " + enfermedad.Enfermedad;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsPrecaucion":
                        {
                            if (splitted.Length > 3)
                            {
                                int idEnfermedad = Convert.ToInt32(splitted[3]);
                                Patologia enfermedad = DBClass.GetPatologia(idEnfermedad);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (enfermedad != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsPrecaucion(idEnfermedad).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Con uso precautorio en " + enfermedad.Enfermedad;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsRAdversa":
                        {
                            if (splitted.Length > 3)
                            {
                                int idEnfermedad = Convert.ToInt32(splitted[3]);
                                Patologia enfermedad = DBClass.GetPatologia(idEnfermedad);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (enfermedad != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsRAdversas(idEnfermedad).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Que incluyen como RAM a " + enfermedad.Enfermedad;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsGT":
                        {
                            if (splitted.Length > 3)
                            {
                                string cod = splitted[3];
                                GrupoATC gt = DBClass.GetGrupoATC(cod);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (gt != null)
                                {
                                    List<ResultadoBusquedaBoPlusApp> res = new List<ResultadoBusquedaBoPlusApp>(); 
                                    // The combined list is ordered as medicines, then active
                                    // ingredients, then Aso entries, all for the same ATC code.
                                    List<ResultadoBusquedaBoPlusApp> resMeds = DBClass.GetMedsByGT(cod).ToList();
                                    res.AddRange(resMeds);
                                    List<ResultadoBusquedaBoPlusApp> resPAs = DBClass.GetPAsByGT(cod).ToList();
                                    res.AddRange(resPAs);
                                    List<ResultadoBusquedaBoPlusApp> resAsos = DBClass.GetAsosByGT(cod).ToList();
                                    res.AddRange(resAsos);
                                    conj.Resultados = res;
                                    conj.Titulo = "Medicamentos del grupo ATC " + gt.Codigo + " " + gt.Descripcion;
                                }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "MedsGTVMP":
                        {
                            if (splitted.Length > 3)
                            {
                                string cod = splitted[3];
                                // The group level is derived from the code itself; 0 or less means
                                // the code was not found, and an empty result set is still sent.
                                int nivelGVM = DBClass.GetNivelGrupoVM(cod);
                                ConjuntoResultados conj = new ConjuntoResultados();
                                if (nivelGVM >0)
                                {
                                    var txtM = DBClass.GetGrupoVM(cod, nivelGVM);
                                    if (txtM != null)
                                    {
                                        List<ResultadoBusquedaBoPlusApp> res = DBClass.GetMedsByGTVM(cod, nivelGVM).ToList();
                                        conj.Resultados = res;
                                        conj.Titulo = "Descripción clínica AEMPS " + txtM.Descripcion;
                                    }
                                 }
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "FormulasMag":
                        {
                            if (splitted.Length > 2)
                            {
                                ConjuntoResultados conj = new ConjuntoResultados();                                
                                    // Magistral formulas are read for the user's region level.
                                    // With no province, nivel is 0.
                                    List<ResultadoBusquedaBoPlusApp> res = DBClass.GetFormulasMagistrales(nivel).ToList();
                                    conj.Resultados = res;
                                    conj.Titulo = "Formulación magistral ";
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "Enfermedades":
                        {
                            if (splitted.Length > 2)
                            {
                                ConjuntoResultados conj = new ConjuntoResultados();
                                List<ResultadoBusquedaBoPlusApp> res = DBClass.GetEnfermedades().ToList();
                                conj.Resultados = res;
                                conj.Titulo = "Enfermedades";
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                        }
                    case "GetFicha":
                        {
                            if (splitted.Length > 4)
                            {
                                // Takes two arguments: the medicine id, and the regional grouping
                                // level sent by the page rather than taken from the stored
                                // province.
                                int idMed = Convert.ToInt32(splitted[3]);
                                int idNivelAgrupAuto = Convert.ToInt32(splitted[4]);
                                FichaSimpleMUH fichaS = DBClass.GetFichaMUH(idMed);
                                if (fichaS != null)
                                {
                                    // The order of assembly matters. Simple fields are copied
                                    // first, related data is attached, and then
                                    // GetDatosGeneralesMed is copied over the result, so its
                                    // values win wherever CopyValues writes them. The laboratory,
                                    // pharmaceutical form and three TablasAuxDB lookups run after
                                    // that second copy, so they use its ids.
                                    FichaMUH ficha = new FichaMUH();
                                    ficha = DBClass.CopyValues(ficha, fichaS);
                                    if (ficha != null)
                                    {
                                        ficha.Pictogramas = DBClass.GetPictogramas(idMed);

                                        SQLiteConnection DBAgrup = DBClass.GetDB("AgrupacionesDB.db");
                                        // The three groupings come from one connection: national
                                        // (0), regional (the level given) and an extra one at
                                        // level + 100. For example, level 6 reads 0, 6 and 106.
                                        ficha.AgrupacionNacional = DBClass.GetAgrupacion(idMed, 0, false, DBAgrup);
                                        ficha.AgrupacionCCAA = DBClass.GetAgrupacion(idMed, idNivelAgrupAuto, false, DBAgrup);
                                        ficha.AgrupacionExtra = DBClass.GetAgrupacion(idMed, (idNivelAgrupAuto + 100), false, DBAgrup);

                                        SQLiteConnection DBFarma = DBClass.GetDB("DatosFarmaDB.db");
                                        var datosauto = DBClass.GetDatosAutonomicos(idMed, idNivelAgrupAuto, DBFarma);
                                        var datosnac = DBClass.GetDatosNacionales(idMed, DBFarma);
                                        ficha.DatosAuto = datosauto;
                                        ficha.DatosNac = datosnac;

                                        // Union already drops duplicates under the items' default
                                        // equality. National data come first, followed by regional
                                        // items not already present.
                                        ficha.DatosF = datosnac.Union(datosauto).Distinct().ToList();

                                        //Por si se han borrado de la tabla original
                                        var fichagg = DBClass.GetDatosGeneralesMed(idMed);
                                        ficha = DBClass.CopyValues(ficha, fichagg);

                                        ficha.Laboratorio = DBClass.GetLaboratorio(ficha.IdLaboratorio);
                                        ficha.FormaFarma = DBClass.GetFormaFarma(ficha.IdFormaFarma);

                                        SQLiteConnection DBAux = DBClass.GetDB("TablasAuxDB.db");
                                        ficha.EstadoAuto = DBClass.GetEstadoAuto(ficha.IdEstadoAuto, DBAux);
                                        ficha.EstadoNom = DBClass.GetEstadoNom(ficha.IdEstadoNom, DBAux);
                                        ficha.CjtoRef = DBClass.GetConjuntoRef(ficha.CodCjtoRef, DBAux);

                                        ficha.Apartados = DBClass.GetApartados(idMed);
                                        ficha.MensajesEmergentes = DBClass.GetEmergentes(idMed);
                                        ficha.DatosAdvertencias = new InfoMedicamento();
                                        ficha.DatosAdvertencias.Advertencias = DBClass.GetAdvertenciasMedicamento(idMed);
                                        ficha.DatosAdvertencias.Textos = new List<EpigrafeTexto>();
                                        
                                        // For each of three document type codes, the first
                                        // document returned fills one URL field: form image,
                                        // technical sheet or leaflet. If none is found, the field
                                        // keeps its default.
                                        List<Documento> imgs = DBClass.GetDocumentosMed(idMed.ToString(), "MULTIMEDIA", "ESPEMULT", "ESPEUNIC", false, 49).ToList();
                                        if (imgs != null && imgs.Count > 0)
                                            ficha.UrlImagenFormaF = imgs[0].URL;

                                        imgs = DBClass.GetDocumentosMed(idMed.ToString(), "MULTIMEDIA", "ESPEMULT", "ESPEUNIC", false, 1).ToList();
                                        if (imgs != null && imgs.Count > 0)
                                            ficha.UrlFichaTecnica = imgs[0].URL;

                                        imgs = DBClass.GetDocumentosMed(idMed.ToString(), "MULTIMEDIA", "ESPEMULT", "ESPEUNIC", false, 2).ToList();
                                        if (imgs != null && imgs.Count > 0)
                                            ficha.UrlProspecto = imgs[0].URL;

                                        resjson = JsonConvert.SerializeObject(ficha);
                                    }
                                }
                            }
                            break;
                        }
                    case "GetFichaPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                FichaPA ficha = DBClass.GetFichaPA(idPA);
                                if (ficha != null)
                                    resjson = JsonConvert.SerializeObject(ficha);
                            }
                            break;
                        }
                    case "GetFichaFM":
                        {
                            if (splitted.Length > 4)
                            {
                                int idFM = Convert.ToInt32(splitted[3]);
                                int idNivelAgrupAuto = Convert.ToInt32(splitted[4]);
                                // The formula record also takes its regional level from the
                                // address and is sent only when found.
                                FichaMUH fichaFM = DBClass.GetFichaFM(idFM, idNivelAgrupAuto);
                                if (fichaFM != null)
                                    resjson = JsonConvert.SerializeObject(fichaFM);
                            }
                            break;
                        }
                    case "GetFichaASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idASO = Convert.ToInt32(splitted[3]);
                                FichaASO ficha = DBClass.GetFichaAso(idASO);
                                if (ficha != null)
                                    resjson = JsonConvert.SerializeObject(ficha);
                            }
                            break;
                        }
                    case "GetFichaENF":
                        {
                            if (splitted.Length > 3)
                            {
                                int idEnfermedad = Convert.ToInt32(splitted[3]);
                                var ficha = DBClass.GetFichaPat(idEnfermedad);
                                if (ficha != null)
                                    resjson = JsonConvert.SerializeObject(ficha);
                            }
                            break;
                        }
                    case "GetComposicion":
                        {
                            if (splitted.Length > 4)
                            {
                                // Needs five parts: the medicine id and a composition type id,
                                // which selects the ComposicionPor value. Nothing is sent when
                                // GetComposiciones returns null.
                                int idMed = Convert.ToInt32(splitted[3]);
                                int idTipoComp = Convert.ToInt32(splitted[4]);
                                FichaMUH_Composicion comp = new FichaMUH_Composicion();
                                SQLiteConnection DBComp = DBClass.GetDB("ComposicionesDB.db");
                                comp.Composiciones = DBClass.GetComposiciones(idMed, DBComp);                                
                                if (comp.Composiciones != null)
                                {
                                    // UnicoPA is true only when the composition has exactly one
                                    // distinct component.
                                    comp.UnicoPA = DBClass.CuentaComponentesDistintos(comp.Composiciones) == 1;
                                    comp.ComposicionPor = DBClass.GetComposicionPor(idTipoComp, DBComp);
                                    resjson = JsonConvert.SerializeObject(comp);
                                }
                            }
                            break;
                        }
                    case "GetGrupos":
                        {
                            if (splitted.Length > 4)
                            {
                                string codigoGATC = splitted[3];
                                string codigoGVM = splitted[4];
                                FichaMUH_Grupos gr = new FichaMUH_Grupos();
                                SQLiteConnection DBGr = DBClass.GetDB("GruposDB.db");
                                // Walks up the ATC tree from the given code, filing each group
                                // under its own Nivel. The walk stops at a group without Padre, at
                                // a group that is not found, or after five steps. For example, a
                                // level-5 code fills levels 5, 4, 3, 2 and 1 in that order.
                                if (codigoGATC != "")
                                {
                                    GrupoATC grp = DBClass.GetGrupoATC(codigoGATC, DBGr);
                                    int iter = 0;
                                    while (grp != null && iter <5)
                                    {
                                        switch (grp.Nivel)
                                        {
                                            case 1: gr.GATCNivel1 = grp; break;
                                            case 2: gr.GATCNivel2 = grp; break;
                                            case 3: gr.GATCNivel3 = grp; break;
                                            case 4: gr.GATCNivel4 = grp; break;
                                            case 5: gr.GATCNivel5 = grp; break;
                                        }
                                        if (grp.Padre != null) {
                                            grp = DBClass.GetGrupoATC(grp.Padre, DBGr);
                                        } else
                                        {
                                            grp = null;
                                        }                                        
                                        iter++;
                                    }                                    
                                }
                                // The VM code is read as level 3. Each step files the group under
                                // the current counter (3, 2, then 1) and looks up Padre one level
                                // down, so the loop runs at most three times. An empty code skips
                                // its walk, and the groups object is sent even when both walks are
                                // skipped.
                                if (codigoGVM != "")
                                {
                                    int nivelGVM = 3;
                                    var grp = DBClass.GetGrupoVM(codigoGVM, nivelGVM, DBGr);
                                    while (nivelGVM > 0 && grp != null)
                                    {
                                        switch (nivelGVM)
                                        {
                                            case 1: gr.GVTM = grp; break;
                                            case 2: gr.GVMP = grp; break;
                                            case 3: gr.GVMPP = grp; break;
                                        }
                                        nivelGVM -= 1;
                                        if (grp.Padre != null)
                                            grp = DBClass.GetGrupoVM(grp.Padre, nivelGVM, DBGr);
                                        else
                                            grp = null;
                                    }
                                }
                                resjson = JsonConvert.SerializeObject(gr);
                            }
                            break;
                        }
                    case "GetEpigrafes":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                FichaMUH_Textos textos = new FichaMUH_Textos();
                                textos.Epigrafes = DBClass.GetEpigrafes(idMed);
                                SQLiteConnection DBEnfRel = DBClass.GetDB("EnfermedadesRelDB.db");
                                //EfectosAdversos
                                var epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == 7);
                                if (epig != null)
                                    textos.EfectosAdversos = DBClass.GetRAdversas(epig.IdsTextos, DBEnfRel);

                                //PatologiasEnPrecaucion
                                epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == 14);
                                if (epig != null)
                                    textos.PatologiasPrecaucion = DBClass.GetPrecauciones(epig.IdsTextos, DBEnfRel);

                                //PatologiasContraindicadas
                                epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == 13);
                                if (epig != null)
                                    textos.PatologiasContraindicadas = DBClass.GetContraindicaciones(epig.IdsTextos, DBEnfRel);

                                epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == (int)enumTipoEpigrafe.Indicaciones);
                                if (epig != null)
                                    textos.PatologiasIndicadas = DBClass.GetIndicaciones(epig.IdsTextos, DBEnfRel);

                                resjson = JsonConvert.SerializeObject(textos);
                            }
                            break;
                        }
                    case "GetEpigrafesPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                FichaMUH_Textos textos = new FichaMUH_Textos();
                                // Works like GetEpigrafes, except that the epigraph list comes
                                // from GetEpigrafesPA. The four lookups and their ids are
                                // identical, so the two cases should be kept together.
                                textos.Epigrafes = DBClass.GetEpigrafesPA(idMed);
                                SQLiteConnection DBEnfRel = DBClass.GetDB("EnfermedadesRelDB.db");
                                //EfectosAdversos
                                var epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == 7);
                                if (epig != null)
                                    textos.EfectosAdversos = DBClass.GetRAdversas(epig.IdsTextos, DBEnfRel);

                                //PatologiasEnPrecaucion
                                epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == 14);
                                if (epig != null)
                                    textos.PatologiasPrecaucion = DBClass.GetPrecauciones(epig.IdsTextos, DBEnfRel);

                                //PatologiasContraindicadas
                                epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == 13);
                                if (epig != null)
                                    textos.PatologiasContraindicadas = DBClass.GetContraindicaciones(epig.IdsTextos, DBEnfRel);

                                epig = textos.Epigrafes.ToList().Find(e => e.IdEpigrafe == (int)enumTipoEpigrafe.Indicaciones);
                                if (epig != null)
                                    textos.PatologiasIndicadas = DBClass.GetIndicaciones(epig.IdsTextos, DBEnfRel);

                                resjson = JsonConvert.SerializeObject(textos);
                            }
                            break;
                        }
                    case "GetTexto":
                        {
                            if (splitted.Length > 4)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                int idEpigrafe = Convert.ToInt32(splitted[4]);
                                // The epigraph's text is fetched from its IdsTextos and stored on
                                // the same object before it is serialized.
                                var txt = DBClass.GetEpigrafe(idMed, idEpigrafe);
                                txt.Texto = DBClass.GetTextoEpigrafe(idEpigrafe, txt.IdsTextos);
                                resjson = JsonConvert.SerializeObject(txt);
                            }
                            break;
                        }
                    case "GetTextoPA":
                        {
                            if (splitted.Length > 4)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                int idEpigrafe = Convert.ToInt32(splitted[4]);
                                var txt = DBClass.GetEpigrafePA(idMed, idEpigrafe);
                                txt.Texto = DBClass.GetTextoEpigrafe(idEpigrafe, txt.IdsTextos);
                                resjson = JsonConvert.SerializeObject(txt);
                            }
                            break;
                        }
                    case "GetAdvertencias":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetAdvertenciasMedicamento(idMed).ToList());
                            }
                            break;
                        }
                    case "GetAdvertenciasPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetAdvertenciasPA(idPA).ToList());
                            }
                            break;
                        }
                    case "GetAdvertenciasASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                List<int> componentesAso = new List<int>();
                                // Warnings for an Aso entry come from one query over the Codigo of
                                // each of its components.
                                var comps = DBClass.GetListaComponentesASO(idAso).ToList();
                                componentesAso = comps.Select(item => item.Codigo).ToList();
                                resjson = JsonConvert.SerializeObject(DBClass.GetAdvertenciasPAs(componentesAso).ToList());
                            }
                            break;
                        }
                    case "GetAdvertenciasConservacion":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetAdvertenciasConservacionMedicamento(idMed).ToList());
                            }
                            break;
                        }
                    case "GetPExtrema":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetPExtremaMedicamento(idMed));
                            }
                            break;
                        }
                    case "GetAnalisis":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetInterferenciasMedicamento(idMed).ToList());
                            }
                            break;
                        }
                    case "GetAnalisisPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetInterferenciasPA(idPA).ToList());
                            }
                            break;
                        }
                    case "GetAnalisisASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                // The null-conditional lets a null result serialize as the text
                                // null. That text is not empty, so the page is still called.
                                resjson = JsonConvert.SerializeObject(DBClass.GetInterferenciasASO(idAso)?.ToList());
                            }
                            break;
                        }
                    case "GetFGenetica":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetFarmacogeneticaMedicamento(idMed));
                            }
                            break;
                        }
                    case "GetFGeneticaPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetFarmacogeneticaPA(idPA));
                            }
                            break;
                        }
                    case "GetFGeneticaASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetFarmacogeneticaAso(idAso));
                            }
                            break;
                        }
                    case "GetHistorico":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetHistoricoMedicamento(idMed));
                            }
                            break;
                        }
                    case "GetHistoricoPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetHistoricoPA(idPA));
                            }
                            break;
                        }
                    case "GetHistoricoASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idASO = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetHistoricoAso(idASO));
                            }
                            break;
                        }

                    case "GetIdentificacion":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetIdentificacionMedicamento(idMed));
                            }
                            break;
                        }
                    case "GetAlertas":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetInfoAlertasCalidad(idMed));
                            }
                            break;
                        }
                    case "GetPSuministro":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetInfoProblemasSuministro(idMed));
                            }
                            break;
                        }
                    case "GetInfoAdicional":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetDocumentosMedicamento(idMed).ToList());
                            }
                            break;
                        }
                    case "GetInfoAdicionalPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetDocumentosPA(idPA).ToList());
                            }
                            break;
                        }
                    case "GetInfoAdicionalASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetDocumentosAso(idAso).ToList());
                            }
                            break;
                        }
                    case "GetVideos":
                        {
                            if (splitted.Length > 3)
                            {
                                int idMed = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetVideosMedicamento(idMed));
                            }
                            break;
                        }
                    case "GetVideosPA":
                        {
                            if (splitted.Length > 3)
                            {
                                int idPA = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetVideosPA(idPA));
                            }
                            break;
                        }
                    case "GetVideosASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetVideosAso(idAso));
                            }
                            break;
                        }
                    case "GetDopajeASO":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetDopajeInfoAso(idAso));
                            }
                            break;
                        }
                    case "GetInteractores":
                        {
                            if (splitted.Length > 3)
                            {
                                int idAso = Convert.ToInt32(splitted[3]);
                                resjson = JsonConvert.SerializeObject(DBClass.GetInteractores(idAso).ToList());
                            }
                            break;
                        }
                    case "GetInteracciones":
                        {
                            if (splitted.Length > 3)
                            {
                                // The CIM list is passed as the raw fourth part, without decoding
                                // or splitting.
                                string cims = splitted[3];
                                resjson = JsonConvert.SerializeObject(DBClass.GetInteracciones(cims).ToList());
                            }
                            break;
                        }
                    case "GetLaboratorios": {
                            // List-only cases need just three parts (address, handler name and
                            // variable name) and take no arguments.
                            if (splitted.Length > 2)
                            {                                
                                resjson = JsonConvert.SerializeObject( DBClass.GetLaboratorios().ToList());
                            }
                            break;
                    }
                    case "GetAgrupacionesNacional":
                        {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject(DBClass.GetAgrupaciones(0).ToList());
                            }
                            break;
                        }
                    case "GetAgrupacionesAuto":
                        {
                            if (splitted.Length > 2)
                            {
                                // Lists groupings at the user's region level. With no province,
                                // nivel is 0, so the result matches GetAgrupacionesNacional.
                                resjson = JsonConvert.SerializeObject(DBClass.GetAgrupaciones(nivel).ToList());
                            }
                            break;
                        }
                    case "GetFormasFarma":
                        {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject(DBClass.GetFormasFarma().ToList());
                            }
                            break;
                        }
                    case "GetActividadesF":
                        {
                            if (splitted.Length > 2)
                            {
                                // Activities are split by a type code, AF or AM, which is passed
                                // as it stands.
                                resjson = JsonConvert.SerializeObject(DBClass.GetActividades("AF").ToList());
                            }
                            break;
                        }
                    case "GetActividadesM":
                        {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject(DBClass.GetActividades("AM").ToList());
                            }
                            break;
                        }
                    case "GetListaAnalisis":
                        {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject(DBClass.GetAnalisis().ToList());
                            }
                            break;
                        }
                    case "GetGruposATC":
                        {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject(DBClass.GetGruposATC().ToList());
                            }
                            break;
                        }
                    case "AlertasYNotas":
                        {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject(DBClass.AlertasYNotas().ToList());
                            }
                            break;
                        }
                    case "GetDocumentos":
                        {
                            if (splitted.Length > 5)
                            {
                                // The two range bounds and the view type are the fourth to sixth
                                // parts. The results go back wrapped in ConjuntoResultadosDocs
                                // with an empty title.
                                long dashini = Convert.ToInt32(splitted[3]);
                                long dashfin = Convert.ToInt32(splitted[4]);
                                int tipoVista = Convert.ToInt32(splitted[5]);
                                List<Documento> res = DBClass.BuscaAlertasYNotas(dashini, dashfin, tipoVista).ToList();
                                resjson = JsonConvert.SerializeObject(new ConjuntoResultadosDocs { Resultados = res, Titulo = "" });                                
                            }
                            break;
                        }
                    case "GetMedicamentosYPAs": {
                            if (splitted.Length > 2)
                            {
                                resjson = JsonConvert.SerializeObject( DBClass.GetNombresMedsYPAsAsCodigoValor().ToList());
                            }
                            break;
                        }
                    case "GetDatosFormAC": {
                            if (splitted.Length > 2)
                            {
                                // One reply carries both the active-ingredient names and the
                                // laboratory list.
                                resjson = JsonConvert.SerializeObject(new DatosFormAC { PrincipiosActivos = DBClass.GetNombresPAsAsCodigoValor().ToList(),
                                    Laboratorios = DBClass.GetLaboratorios().ToList() });
                            }
                            break;
                    }
                    case "GetMedicamentosAC": {
                            // Needs nine parts: phrase, form list, idPA, idLab and the two range
                            // bounds. The call passes idLab before idPA, the reverse of their
                            // order in the address.
                            if (splitted.Length > 8)
                            {
                                ConjuntoResultados conj = new ConjuntoResultados();
                                string phrase = splitted[3];
                                string formafarms = splitted[4];
                                int idPA = Convert.ToInt32(splitted[5]);
                                int idLab = Convert.ToInt32(splitted[6]);
                                long dashini = Convert.ToInt64(splitted[7]);
                                long dashfin = Convert.ToInt64(splitted[8]);
                                conj.Resultados = DBClass.GetMedsConAlertasCalidad(phrase, formafarms, idLab, idPA, dashini, dashfin).ToList();
                                conj.Titulo = "Medicamentos con lotes retirados por alertas de calidad";
                                resjson = JsonConvert.SerializeObject(conj);
                            }
                            break;
                    }
                }
                if (resjson != "")
                {
                    // The JSON is inserted as a JavaScript literal, not as a string, so
                    // window[parametros] receives an object or array, and the handler is then
                    // called by name. For example, fn GetFicha with parametros v1 gives
                    // window['v1'] = {...}; window['GetFicha']();.
                    string jsfunc = $"window['{parametros}'] = {resjson}; window['{fn}']();";
                    if (DeviceInfo.Current.Platform == DevicePlatform.WinUI)
                    {
                        
                        // Only on WinUI is every double quote in the JSON preceded by a backslash;
                        // other platforms get the JSON text exactly as serialized.
                        jsfunc = $"window['{parametros}'] = {resjson.Replace("\"", "\\\"")}; window['{fn}']();";
                    }
                    await botplusView.EvaluateJavaScriptAsync(jsfunc);
                }
            }
    }

    /// <summary>
    /// Opens the zip read-only and returns the full text of its first entry, read by StreamReader
    /// with its default UTF-8 handling. First throws on an archive with no entries. Both the file
    /// and the archive are disposed when the method returns.
    /// </summary>
    private async Task<String> LeeArchivoFromZip(string zippath)
    {
        using var file = File.OpenRead(zippath);

        using (var zip = new ZipArchive(file, ZipArchiveMode.Read))
        {
            var entry = zip.Entries.First();

            using (var sr = new StreamReader(entry.Open()))
            {
                return await sr.ReadToEndAsync();
            }
        }
    }

    /// <summary>
    /// Maps a province id to its name, region id and region name. Valid ids are 1–52; any other id,
    /// 0 included, yields 0, 0 and empty strings, and the returned id becomes 0. For example, 28
    /// gives Madrid, 13 and Madrid, while 60 gives 0.
    /// </summary>
    private int CompletaProvincia(int idProv, out string prov, out int idccaa, out string ccaa)
    {
        if (idProv >0 && idProv <= 52) { 
        prov = Provincias[idProv - 1];
        idccaa = ProvCCAA[idProv - 1];
        ccaa = CCAA[idccaa - 1];
        } else
        {
            idProv = 0;
            idccaa = 0;
            prov = "";
            ccaa = "";
        }
        return idProv;
    }

    /// <summary>
    /// Turns the MAUI platform into the text sent as the Plataforma form field. A platform that
    /// matches none of the checks gives "Desconocido", while DevicePlatform.Unknown itself gives
    /// "Unknown".
    /// </summary>
    public static string GetPlatformAsString(DevicePlatform plataforma)
    {
        string cad = "Desconocido";
        if (plataforma == DevicePlatform.Android)
        {
            cad = "Android";
        }
        else if (plataforma == DevicePlatform.iOS)
        {
            cad = "iOS";
        }
        else if (plataforma == DevicePlatform.macOS)
        {
            cad = "macOS";
        }
        else if (plataforma == DevicePlatform.MacCatalyst)
        {
            cad = "MacCatalyst";
        }
        else if (plataforma == DevicePlatform.tvOS)
        {
            cad = "tvOS";
        }
        else if (plataforma == DevicePlatform.Tizen)
        {
            cad = "Tizen";
        }
        else if (plataforma == DevicePlatform.WinUI)
        {
            cad = "WinUI";
        }
        else if (plataforma == DevicePlatform.watchOS)
        {
            cad = "watchOS";
        }
        else if (plataforma == DevicePlatform.Unknown)
        {
            cad = "Unknown";
        }
        return cad;
    }

    /// <summary>
    /// Posts the credentials and a description of the device to BotPlusAppAuthenticate and returns
    /// the parsed reply. Connection and parse errors do not reach the caller: they produce Status
    /// -1, an empty token and a message containing the exception's text, which Configuracion then
    /// shows to the page.
    /// </summary>
    public async Task<BotPlusUserLoginResponse> ValidaUsuario(string codusua, string pass)
    {
        string plataforma = GetPlatformAsString(DeviceInfo.Current.Platform);
        var values = new Dictionary<string, string>
            {
                { "Username", codusua },
                { "Password", pass },
                { "Plataforma", plataforma },
                { "Fabricante", DeviceInfo.Current.Manufacturer },
                { "Modelo", DeviceInfo.Current.Model },
                { "Nombre", DeviceInfo.Current.Name }
            };

        var content = new FormUrlEncodedContent(values);
        using var client = new HttpClient();

        try
        {
            var url = URLAutenticacion + "BotPlusAppAuthenticate";
            var response = await client.PostAsync(url, content);
            var responseString = await response.Content.ReadAsStringAsync();

            return System.Text.Json.JsonSerializer.Deserialize<BotPlusUserLoginResponse>(responseString);
        }
        catch (Exception ex)
        {
            BotPlusUserLoginResponse info = new BotPlusUserLoginResponse();
            info.Status = -1;
            info.Mensaje = "Error de conexión. "+ex.Message;
            info.Info = ex.ToString();
            info.Token = "";
            return info;
        }


    }

    /// <summary>
    /// Builds the script sent after settings commands and on index.html. Username, token and
    /// message go through JavaScriptStringEncode so that quotes cannot end the single-quoted
    /// strings. Province and region names come from the fixed tables. status defaults to 0 when the
    /// caller has no login result.
    /// </summary>
    private string construyeJSUserVariable(string user, int idProv, string token, int opcionBusqueda, int status = 0, string mensaje="", string datedb="") 
    {
        string prov, ccaa;
        int idccaa;
        idProv = CompletaProvincia(idProv, out prov, out idccaa, out ccaa);
        // Salt is the upper-cased, trimmed login encoded twice in Base64 with the padding removed.
        // For example, "ab" becomes "AB", then "QUI=", then "UVVJPQ==", and is sent as "UVVJPQ".
        // Only the login feeds it, so it is the same on every device.
        string salt = Convert.ToBase64String(Encoding.UTF8.GetBytes(user.ToUpper().Trim()));
        salt = Convert.ToBase64String(Encoding.UTF8.GetBytes(salt));
        salt = salt.Replace("=", "");

        // Carriage returns, line feeds and tabs are stripped so the script becomes one line, and
        // each statement ends with its own semicolon. Only the first defined handler runs:
        // onConfigure, otherwise onLogin, otherwise a console message. dataBaseDate is assigned
        // after that callback, so the callback still sees the previous value.
        string jsonUsuario = $@"
                window['user'] = {{
	                botPlusUser : {{
		                Username : '{System.Web.HttpUtility.JavaScriptStringEncode(user)}',
		                idCCAA : {idccaa.ToString()},
		                CCAA: '{ccaa}',
		                idProvincia: {idProv.ToString()},
		                Provincia: '{prov}',
	                }},
	                Salt: '{salt}',
	                Token : '{System.Web.HttpUtility.JavaScriptStringEncode(token)}',
	                Status : {status.ToString()},
	                Mensaje : '{System.Web.HttpUtility.JavaScriptStringEncode(mensaje)}',
                    OpcionBusqueda : {opcionBusqueda.ToString()},
                }};
                if (window['onConfigure']){{
                    window['onConfigure']();
                }}
                else{{
                    if (window['onLogin']){{
                        window['onLogin']();
                    }}
                    else{{
                        console.log('---NO EXISTE ONCONFIGURE---');
                    }}
                }};
                window['dataBaseDate'] = '{datedb}';
            ".Replace("\r", "").Replace("\n", "").Replace("\t", "");

        return jsonUsuario;
    }
}
