// Stand-in for the MAUI platform (see README): the console is the device's screen for the native
// parts (alerts, file picker) and its buttons (back, rotate, tap). One line a command; while an
// alert or the file picker waits, the next line answers it.
using System.Collections.Concurrent;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;

namespace BotPlusHost;

public sealed class Consola
{
	readonly ConcurrentQueue<TaskCompletionSource<string>> preguntas = new();
	readonly object cerrojo = new();
	public Func<string, Task> Comando { get; set; }

	public static void Escribe(string linea)
	{
		Console.WriteLine(linea);
		Console.Out.Flush();
	}

	/// <summary>Prints the question and waits for the next console line.</summary>
	public Task<string> Pregunta(string texto)
	{
		var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
		lock (cerrojo)
		{
			preguntas.Enqueue(tcs);
			Escribe(texto);
		}
		return tcs.Task;
	}

	/// <summary>DisplayAlert: title, message and buttons on the console; "1"/"s"/"y" takes the accept button.</summary>
	public async Task<bool> Alerta(Page pagina, AlertArguments a)
	{
		string botones = a.Cancel == null ? $"[{a.Accept}]" : a.Accept == null ? $"[{a.Cancel}]" : $"1=[{a.Accept}] 2=[{a.Cancel}]";
		string respuesta = await Pregunta($"ALERT: {a.Title} | {a.Message?.Replace("\n", " ")} | {botones}");
		bool acepta = a.Accept != null && (a.Cancel == null || EsSi(respuesta));
		return acepta;
	}

	static bool EsSi(string r)
	{
		r = r.Trim().ToLowerInvariant();
		return r == "1" || r == "s" || r == "si" || r == "sí" || r == "y" || r == "yes";
	}

	/// <summary>Reads standard input on its own thread until it ends.</summary>
	public void Lee()
	{
		new Thread(() =>
		{
			string linea;
			while ((linea = Console.ReadLine()) != null)
			{
				TaskCompletionSource<string> pendiente = null;
				lock (cerrojo)
					preguntas.TryDequeue(out pendiente);
				if (pendiente != null)
					pendiente.SetResult(linea);
				else if (linea.Trim() != "")
					Comando?.Invoke(linea.Trim());
			}
		}) { IsBackground = true, Name = "consola" }.Start();
	}
}
