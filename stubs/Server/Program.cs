// Stand-in for the sign-in and database service (see README): not the real service. Bound to
// 127.0.0.1. Signs users in from --user name:password (repeatable; default demo:demo), registers
// the device that signs in, checks it, tells the newest database and serves it as a zip built at
// start from sql/*.sql, and keeps the problem reports the app posts.
// Options: --port N (5080), --timestamp N (1), --fecha TEXT, --sql DIR, --log FILE, --devices FILE
// (the registered devices, kept between runs).
using System.Collections.Concurrent;
using System.Text.Json;
using BotPlusServer;

int puerto = 5080;
long timestamp = 1;
string fecha = DateTime.Today.ToString("dd/MM/yyyy");
string sqlDir = Path.Combine(AppContext.BaseDirectory, "sql");
string log = Path.Combine(Path.GetTempPath(), "botplus-server-problemas.log");
string registro = Path.Combine(Path.GetTempPath(), "botplus-server-dispositivos.json");
var usuarios = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
for (int i = 0; i < args.Length; i++)
{
	switch (args[i])
	{
		case "--port": puerto = int.Parse(args[++i]); break;
		case "--timestamp": timestamp = long.Parse(args[++i]); break;
		case "--fecha": fecha = args[++i]; break;
		case "--sql": sqlDir = Path.GetFullPath(args[++i]); break;
		case "--log": log = Path.GetFullPath(args[++i]); break;
		case "--devices": registro = Path.GetFullPath(args[++i]); break;
		case "--user":
			var partes = args[++i].Split(':', 2);
			usuarios[partes[0]] = partes[1];
			break;
		default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
	}
}
if (usuarios.Count == 0)
	usuarios["demo"] = "demo";

string zip = Path.Combine(Path.GetTempPath(), $"botplus-db-{puerto}.zip");
BaseDatos.ConstruyeZip(sqlDir, zip);
long tamZip = new FileInfo(zip).Length;

// user -> [device, token] of its last sign-in.
var dispositivos = new ConcurrentDictionary<string, string[]>(File.Exists(registro)
	? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(registro)) : new(), StringComparer.OrdinalIgnoreCase);
string Dispositivo(IFormCollection f) => $"{f["Plataforma"]}|{f["Fabricante"]}|{f["Modelo"]}|{f["Nombre"]}";

// The app reads the answers with System.Text.Json, case-sensitive: names stay as written.
var json = new JsonSerializerOptions();
var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{puerto}");
var app = builder.Build();
string raiz = $"http://127.0.0.1:{puerto}";
const string api = "/api/botplusapi/login/";

app.MapPost(api + "BotPlusAppAuthenticate", async (HttpRequest req) =>
{
	var f = await req.ReadFormAsync();
	string user = f["Username"];
	if (user == null || !usuarios.TryGetValue(user, out var pass) || pass != f["Password"])
		return Results.Json(new { botPlusUser = (object)null, Token = (string)null, Status = 1, Mensaje = "Usuario o contraseña incorrectos" }, json);
	string token = Guid.NewGuid().ToString("N");
	dispositivos[user] = new[] { Dispositivo(f), token };
	lock (dispositivos)
		File.WriteAllText(registro, JsonSerializer.Serialize(dispositivos));
	Console.WriteLine($"LOGIN: {user} from {Dispositivo(f)}");
	return Results.Json(new
	{
		botPlusUser = new { Username = user, idCCAA = 0, CCAA = "", idProvincia = 0, Provincia = "", SessionStatus = 0, Rol = "Usuario", HaAceptadoLicencia = true },
		Token = token, Status = 0, Mensaje = "",
	}, json);
});

app.MapPost(api + "BotPlusAppCheckDevice", async (HttpRequest req) =>
{
	var f = await req.ReadFormAsync();
	string user = f["Username"];
	bool registrado = user != null && dispositivos.TryGetValue(user, out var d) && d[1] == f["Token"] && d[0] == Dispositivo(f);
	Console.WriteLine($"CHECKDEVICE: {user} {(registrado ? "ok" : "not registered")}");
	return Results.Json(registrado
		? new { Estado = 0, Mensaje = "", Info = "" }
		: new { Estado = 1, Mensaje = "Este dispositivo no está registrado para el usuario.", Info = "" }, json);
});

app.MapGet(api + "BotPlusAppLastDatabase", () => Results.Json(new
{
	URL = raiz + "/descargas/bbdd.zip", Timestamp = timestamp, Fecha = fecha, DatabaseSize = (int)tamZip, ZipSize = (int)tamZip,
	LogDescarga = true, UrlLogDescarga = raiz + "/api/botplusapi/problema",
}, json));

app.MapGet("/descargas/bbdd.zip", () => Results.File(zip, "application/zip"));

app.MapPost("/api/botplusapi/problema", async (HttpRequest req) =>
{
	string cuerpo = await new StreamReader(req.Body).ReadToEndAsync();
	var p = JsonSerializer.Deserialize<JsonElement>(cuerpo);
	Console.WriteLine($"PROBLEMA: {p.GetProperty("Estado")} {p.GetProperty("Donde")}: {p.GetProperty("Mensaje")}");
	File.AppendAllText(log, cuerpo + Environment.NewLine);
	return Results.Ok();
});

Console.WriteLine($"SERVER: listening on {raiz}, zip {tamZip} bytes, timestamp {timestamp}, fecha {fecha}");
app.Run();
return 0;
