using BotPlusApp.Models;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Net.Http;
using System.Text;

namespace BotPlusApp;

public partial class DownloadPage : ContentPage
{
	bool detenido = false;
	string urlDescarga = "";
	bool hazLog=false;
	string urlLog = "";

	public DownloadPage()
	{
		InitializeComponent();
		string url = Preferences.Get("NewDBURL","");
		string doLog = Preferences.Get("LogDescarga", "S");
		if (doLog == "n" || doLog == "no" || doLog == "N" || doLog == "No" || doLog == "NO")
		{
			hazLog = false;
		} else
		{
			hazLog = true; 
		}
		urlLog = Preferences.Get("UrlLog", "http://problemas.example:8088/api/botplusapi/problema");
        // The returned task is not awaited, so the constructor returns at once and the download
        // runs on while the page is shown.
        DescargaZip(url);
	}

    public async Task DescargaZip(string url)
    {

		urlDescarga = url;
		string zipToSave = "zipddbb.zip";
		string fileToWriteTo = Path.Combine(FileSystem.Current.AppDataDirectory, zipToSave);
		Boolean error = false;
		if (System.IO.File.Exists(fileToWriteTo))
		{
			System.IO.File.Delete(fileToWriteTo);
		}
		int atascado = 0;
		int nMaxAtasco = 3;
		using (var client = new HttpClient())
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
				{
					var totalBytes = response.Content.Headers.ContentLength;
					using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
					{
						using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
						{
							// This copy runs on its own; the loop below tracks its progress by
							// polling the file length once a second, until the copy ends.
							using var cancelaCopia = new CancellationTokenSource();
							Task copia = streamToReadFrom.CopyToAsync(streamToWriteTo, cancelaCopia.Token);

							//bucle de lectura si el valor del objeto de descarga deja de descargar 
							bool terminado = false;
							long lastbyteswritten = 0;
							while (!terminado && atascado < nMaxAtasco && !detenido)
							{
								await Task.Delay(1000);
								long byteswritten = new FileInfo(fileToWriteTo).Length;
								// If the server sends no Content-Length, totalBytes is null and d
								// stays 0. Example: 5,000,000 written of 10,000,000 gives 0.5,
								// shown as "50 %".
								double d = totalBytes > 0 ? (double)byteswritten / (double)totalBytes : 0;
								progressLabel.Text = Math.Truncate(d * 100).ToString() + " %";
								await downloadProgressBar.ProgressTo(d, 500, Easing.Linear);
								// The file counts as finished once the copy has read the whole
								// response. A copy that failed throws here.
								if (copia.IsCompleted)
								{
									await copia;
									terminado = true;
								}
								else
								{
									terminado = false;
								}
								// Three polls in a row with no growth (about three seconds) end
								// the loop as stalled.
								if (lastbyteswritten == byteswritten)
								{
									atascado++;
								}
								else
								{
									atascado = 0;
								}
								lastbyteswritten = byteswritten;
							}
							// A stall or the logo ends the loop while the copy still runs: it is
							// cancelled and waited for before its streams are closed.
							if (!terminado)
							{
								cancelaCopia.Cancel();
								try { await copia; } catch (Exception) { }
							}
						}
					}
				}
			}
            catch (Exception ex)
            {
				error = true;
				if (hazLog)
				{
					EnviaProblema(-1, "Download Intento 1", ex.Message, ex.ToString(), urlLog);
				}
            }

			// There is only one retry, and only when the user has not chosen the manual path from
			// the logo.
			if ((atascado >= nMaxAtasco || error) && !detenido)
			{
				if (!error)
				{
                    if (hazLog)
                    {
                        EnviaProblema(-2, "Download Intento 1", "Se detiene la descarga sin error", "", urlLog);
                    }
                }
				//si llega aqui estamos atascados en la descarga. Se lanzara un nuevo asistente de descarga 
				try
				{
					error = false;
					progressLabel.Text = "Ha habido un problema. Espere un momento mientras se intenta la descarga en segundo plano.";
					await downloadProgressBar.ProgressTo(0, 500, Easing.Linear);
					using (var client2 = new HttpClient())
					{
						// This attempt buffers the whole body before copying, so the bar jumps
						// straight to the halfway mark and shows no steady progress.
						using (HttpResponseMessage response2 = await client2.GetAsync(url))
						{
							if (File.Exists(fileToWriteTo))
							{
								File.Delete(fileToWriteTo);
							}
							using (var fs = new FileStream(fileToWriteTo, FileMode.CreateNew))
							{
								await downloadProgressBar.ProgressTo(0.5, 500, Easing.Linear);
								await response2.Content.CopyToAsync(fs);
							}
						}
					}
				}
                catch (Exception ex)
                {
                    error = true;
                    if (hazLog)
                    {
                        EnviaProblema(-3, "Download Intento 2", ex.Message, ex.ToString(), urlLog);
                    }
                }
			}

			// The unpack step navigates back by itself when it succeeds. A failed download is
			// told to the user before going back.
			if (!error && !detenido)
			{
                DescomprimeZipToBBDDFolder(fileToWriteTo, true, "Descarga correcta", false);
			}
		}

        if (error && !detenido)
		{
			await DisplayAlert("No se ha podido descargar la BBDD", "La base de datos no se ha instalado. Vuelva a intentarlo cuando disponga de conexión.", "Aceptar");
			await Shell.Current.GoToAsync("..");
		}

    }

	private void UnzipFolder(string zipfile, string bbddfolder)
	{
		if (File.Exists(zipfile))
		{
			System.IO.Compression.ZipFile.ExtractToDirectory(zipfile, bbddfolder, true);
		}
	}
    /// <summary>
    /// This is fire-and-forget: callers do not wait for the post, and a failed send is dropped.
    /// </summary>
    private async void EnviaProblema(Int32 estado, string donde, string mensaje, string detalle, string urlLog)
    {

        Uri uri = new Uri(urlLog); 
        Problema problema = new Problema();
        problema.Estado = estado;
        problema.Usuario = Preferences.Get("Username", "");
        problema.Plataforma = MainPage.GetPlatformAsString(DeviceInfo.Current.Platform);
        problema.Fabricante = DeviceInfo.Current.Manufacturer;
        problema.Modelo = DeviceInfo.Current.Model;
        problema.Nombre = DeviceInfo.Current.Name;
        problema.Donde = donde;
        problema.Mensaje = mensaje;
        problema.Detalle = detalle;

        var jsonPeticion = JsonConvert.SerializeObject(problema);
        using HttpClient cliente = new HttpClient();
        using StringContent content = new StringContent(jsonPeticion, Encoding.UTF8, "application/json");
        try
        {
            await cliente.PostAsync(uri, content);
        }
        catch (Exception)
        {
            //don't spam the user again
        }
    }

    private async void OnImageLogoClicked(object sender, EventArgs e)
    {

		// Setting this flag stops the polling loop and prevents any retry, unpack or navigation
		// from the running download.
		detenido = true;
        bool problemasEnLaDescarga = await DisplayAlert("¿No puede descargar la BBDD?", "Si falla la descarga automática de la base de datos, podrá descargarla en local siguiendo los pasos  indicados a continuación:\n\n    1. Pulse en la opción \"Descargar manualmente\". Si aun así no se descargara, abra un navegador de internet y pegue la url de la base de datos que se habrá copiado en su portapapeles.\n    2. Después de descargar la base de datos, vuelva a entrar en la app, indique que desea actualizar la base de datos y pulse de nuevo en el icono de BOT PLUS. Volverá a abrirse esta pantalla, y ahora tendrá que pulsar la opción \"Continuar, ya he descargado la BBDD\".\n    3. Seleccionar el archivo descargado. Normalmente se encontrará en la carpeta de Descargas (download).", "Descargar manualmente", "Continuar, ya he descargado la BBDD.");
        if (problemasEnLaDescarga)
        {
            await Clipboard.Default.SetTextAsync(urlDescarga);
            Uri urlToOpen = new Uri(urlDescarga);
            await Browser.Default.OpenAsync(urlToOpen, BrowserLaunchMode.External);
			await Task.Delay(2000);

			// The app closes after the browser opens, so the user has to reopen it and come back
			// to this screen to import the file.
			Application.Current.Quit();
        }

		if (!problemasEnLaDescarga)
		{
			string pathFolderDownloads = "";
			string filePath = "";
			string[] split = urlDescarga.Split('/');
			string fileNameFromURL = split[split.Length - 1];

			// pathFolderDownloads is always empty, so the picker is the only way a file gets
			// chosen.
			if (pathFolderDownloads != "")
			{

				if (System.IO.File.Exists(Path.Combine(pathFolderDownloads, fileNameFromURL)))
				{
					filePath = Path.Combine(pathFolderDownloads, fileNameFromURL);
				}
			}
			if (filePath == "")
			{
				FileResult fileResult = await FilePicker.PickAsync(new PickOptions { PickerTitle = "Seleccione el archivo de BBDD descargado" });
				if (fileResult != null)
				{
					filePath = fileResult.FullPath;
				}
			}

			if (filePath != "")
			{
                DescomprimeZipToBBDDFolder(filePath,false, "BBDD instalada correctamente",true);
            }

		}
    }

	/// <summary>
	/// This is async void, so callers cannot await it and its errors never reach them. A failure is
	/// logged and told to the user, and the page stays where it is.
	/// </summary>
	private async void DescomprimeZipToBBDDFolder(string pathzip, bool borraZip, string mensajeSiCorrecto, bool muestraAlerta)
    {
		string intBBDDPath = Path.Combine(FileSystem.Current.AppDataDirectory, "db");
		try
		{
			UnzipFolder(pathzip,intBBDDPath);
			string jsonToSaveBBDDInfo = "bbddinfo.json";
			DatabaseInfo info= new DatabaseInfo();
			// The version data is taken from the New* preferences set before this page opened. If
			// NewTimeStamp is missing, "0" is stored.
			info.Timestamp = Convert.ToInt64(Preferences.Get("NewTimeStamp", "0"));
			info.URL = urlDescarga;
			info.Fecha = Preferences.Get("NewDateDB", "");
			Preferences.Set("DateDB", info.Fecha);
			using (StreamWriter file = File.CreateText(Path.Combine(FileSystem.Current.AppDataDirectory, jsonToSaveBBDDInfo)))
			{
				JsonSerializer serializer = new JsonSerializer();
				serializer.Serialize(file, info);
			}
			if (borraZip)
			{
				// Only the zip this app downloaded itself is deleted. A file the user picked is
				// left in place.
				System.IO.File.Delete(pathzip);
			}
            if (hazLog)
            {
                EnviaProblema(0, "Proceso de descarga", mensajeSiCorrecto, "", urlLog);
            }
            if (muestraAlerta)
			{
                await DisplayAlert(mensajeSiCorrecto, "Ya puede utilizar la aplicación", "Aceptar");
            }
            await Shell.Current.GoToAsync("..");
        }
        catch (Exception ex)
		{             
            if (hazLog)
            {
                EnviaProblema(-4, "Descomprimiendo", ex.Message, ex.ToString(), urlLog);
            }
            await DisplayAlert("No se ha podido instalar la BBDD", ex.Message, "Aceptar");
        }
    }

    
}
