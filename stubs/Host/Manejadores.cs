// Stand-in for the MAUI platform (see README): the handlers that a platform gives the app's views.
// There is no screen: views get a plain object as their platform view; the application answers
// Quit, the WebView is Chromium (Navegador), and labels and progress bars print their values.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Hosting;

namespace BotPlusHost;

/// <summary>Hands each view type its stand-in handler.</summary>
sealed class FabricaManejadores : IMauiHandlersFactory
{
	readonly IMauiHandlersFactory original;
	public FabricaManejadores(IMauiHandlersFactory original) => this.original = original;

	public Type GetHandlerType(Type tipo)
	{
		if (typeof(IApplication).IsAssignableFrom(tipo)) return typeof(ManejadorAplicacion);
		if (typeof(IWindow).IsAssignableFrom(tipo)) return typeof(ManejadorElemento);
		if (typeof(IWebView).IsAssignableFrom(tipo)) return typeof(ManejadorWebView);
		if (typeof(IView).IsAssignableFrom(tipo)) return typeof(ManejadorVista);
		return typeof(ManejadorElemento);
	}

	public IElementHandler GetHandler(Type tipo) => (IElementHandler)Activator.CreateInstance(GetHandlerType(tipo));
	public IElementHandler GetHandler<T>() where T : IElement => GetHandler(typeof(T));
	public IMauiHandlersCollection GetCollection() => original.GetCollection();
	public object GetService(Type tipo) => GetHandler(tipo);
}

/// <summary>The app's services, with the platform's own answered here: handlers, dispatcher, alerts, animations.</summary>
sealed class ServiciosHost : IServiceProvider, IKeyedServiceProvider
{
	readonly IServiceProvider interno;
	readonly Dictionary<Type, object> propios;
	readonly Func<Page, AlertArguments, Task<bool>> alerta;

	public ServiciosHost(IServiceProvider interno, HiloPrincipal hilo, Consola consola)
	{
		this.interno = interno;
		alerta = consola.Alerta;
		propios = new()
		{
			[typeof(IMauiHandlersFactory)] = new FabricaManejadores(interno.GetRequiredService<IMauiHandlersFactory>()),
			[typeof(IDispatcherProvider)] = hilo,
			[typeof(IDispatcher)] = hilo,
			[typeof(ITicker)] = new Reloj(hilo),
		};
		propios[typeof(IAnimationManager)] = new AnimationManager((ITicker)propios[typeof(ITicker)]);
	}

	public object GetService(Type tipo) => propios.TryGetValue(tipo, out var s) ? s : interno.GetService(tipo);

	public object GetKeyedService(Type tipo, object clave)
	{
		if (tipo == typeof(Func<Page, AlertArguments, Task<bool>>) && Equals(clave, "Microsoft.Maui.Controls.DisplayAlert"))
			return alerta;
		return (interno as IKeyedServiceProvider)?.GetKeyedService(tipo, clave);
	}

	public object GetRequiredKeyedService(Type tipo, object clave) =>
		GetKeyedService(tipo, clave) ?? throw new InvalidOperationException($"No service {tipo} for key {clave}");
}

/// <summary>Any element with no screen of its own (windows, shell parts).</summary>
class ManejadorElemento : ElementHandler<IElement, object>
{
	public ManejadorElemento() : base(ElementMapper, ElementCommandMapper) { }
	protected override object CreatePlatformElement() => new object();
}

/// <summary>The application: Quit ("Terminate") ends the program.</summary>
sealed class ManejadorAplicacion : ManejadorElemento
{
	public override void Invoke(string command, object args = null)
	{
		if (command == "Terminate")
		{
			Consola.Escribe("QUIT");
			Programa.Termina(0);
		}
		base.Invoke(command, args);
	}
}

/// <summary>A view: hands handlers to its children, and prints label texts and progress values.</summary>
class ManejadorVista : ViewHandler<IView, object>
{
	int ultimoPorcentaje = -1;

	public ManejadorVista() : base(ViewMapper, ViewCommandMapper) { }

	protected override object CreatePlatformView() => new object();

	protected override void ConnectHandler(object platformView)
	{
		base.ConnectHandler(platformView);
		if (VirtualView is IVisualTreeElement arbol)
			foreach (var hijo in arbol.GetVisualChildren().OfType<IView>())
				if (hijo.Handler == null)
					hijo.ToHandler(MauiContext);
		if (VirtualView is BindableObject b)
			b.PropertyChanged += (_, e) => Muestra(e.PropertyName);
		Muestra(Label.TextProperty.PropertyName);
	}

	void Muestra(string propiedad)
	{
		if (VirtualView is Label l && propiedad == Label.TextProperty.PropertyName && !string.IsNullOrEmpty(l.Text))
			Consola.Escribe("LABEL: " + l.Text);
		else if (VirtualView is ProgressBar p && propiedad == ProgressBar.ProgressProperty.PropertyName)
		{
			int porcentaje = (int)Math.Round(p.Progress * 100);
			if (porcentaje != ultimoPorcentaje)
				Consola.Escribe($"PROGRESS: {porcentaje} %");
			ultimoPorcentaje = porcentaje;
		}
	}
}

/// <summary>The WebView: Chromium loads its source; scripts run in the page.</summary>
sealed class ManejadorWebView : ManejadorVista, IWebViewDelegate
{
	protected override void ConnectHandler(object platformView)
	{
		base.ConnectHandler(platformView);
		Navegador.Actual.WebView = (IWebView)VirtualView;
		((IWebView)VirtualView).Source?.Load(this);
	}

	public void LoadHtml(string html, string baseUrl) => _ = Navegador.Actual.CargaHtml(html);
	public void LoadUrl(string url) => _ = Navegador.Actual.CargaUrl(url);

	public override void Invoke(string command, object args = null)
	{
		if (command == nameof(IWebView.EvaluateJavaScriptAsync) && args is EvaluateJavaScriptAsyncRequest peticion)
		{
			Navegador.Actual.Evalua(peticion.Script).ContinueWith(t => peticion.TrySetResult(t.Result));
			return;
		}
		base.Invoke(command, args);
	}
}

/// <summary>Named font sizes (FontSize="Subtitle" and the like), as a platform gives them.</summary>
sealed class TamanosFuente : IFontNamedSizeService
{
	public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
	{
		NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium or NamedSize.Body => 16,
		NamedSize.Large or NamedSize.Subtitle => 20, NamedSize.Title => 24, _ => 14,
	};
}
