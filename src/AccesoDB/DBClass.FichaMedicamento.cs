/*
 * Reads the data for one medicine's information sheet (pictograms, pharmaceutical data, general
 * data, laboratory, dosage form, status codes, pop-up texts, section lists and compositions) from
 * several SQLite database files. Each reader opens its own named database file through GetDB
 * unless the caller passes a connection. The pictogram readers fold consecutive rows of one
 * pictogram into a single entry whose texts are joined by "#@#@#@#", and GetEmergentes uses the
 * same marker for line breaks. GetComposiciones builds each composition from GetComponentes,
 * GetGruposExcipientes and GetExcipientes. CopyValues is a reflection helper for filling one
 * object from another.
 */
using BotPlusApp.AccesoDB;
using System.Collections;
using System.Reflection;
using BotPlusApp.Models;
using SQLite;

namespace BotPlusApp.AccesoDB;
static partial class DBClass
{
	/// <summary>
	/// Copies each readable and writable property of S onto the property of T with the same name,
	/// and returns the same target instance. A source value that is null is skipped. So is a value
	/// whose text equals the text of GetDefault for its runtime type, so an int 0 or a false never
	/// overwrites what the target already holds. When GetDefault returns null, any non-null value
	/// is copied. A property that T lacks is skipped.
	/// </summary>
	public static T CopyValues<T, S>(T target, S source)
	{
		Type sourceType = typeof(S);
		Type destType = typeof(T);
		// Only properties with both a getter and a setter take part on either side, so computed or
		// read-only properties are neither read from the source nor written to the target.
		var sourceProperties = sourceType.GetProperties().Where(prop => prop.CanRead && prop.CanWrite);
		var destProperties = destType.GetProperties().Where(prop => prop.CanRead && prop.CanWrite);
		foreach (var sourceProperty in sourceProperties)
		{
			var sourceValue = sourceProperty.GetValue(source, null);
			var sourcePropertyName = sourceProperty.Name;
			if (sourceValue != null)
			{
				// The runtime type is used rather than the declared property type, so an
				// object-typed property holding an int is compared against the int default 0.
				var sourcePropType = sourceValue.GetType();
                    var prop = destProperties.SingleOrDefault(p => p.Name == sourcePropertyName);

                object? defvalue = GetDefault(sourcePropType);
                if (defvalue != null)
                {
                    // The test compares text rather than values. An int 5 gives "5" against "0"
                    // and is copied, while an int 0 gives "0" against "0" and is skipped.
                    if(defvalue.ToString()!=sourceValue.ToString())
					{
                        prop?.SetValue(target, sourceValue, null);
                    }
                }
				else
				{
                    prop?.SetValue(target, sourceValue, null);
                }
            }
        }
		return target;
	}


    /// <summary>
    /// Returns one Pictograma per pictogram linked to medicine id in PictogramasMed. A pictogram
    /// with several text rows comes back as a single entry whose Texto holds all of them in
    /// TextosPictogramas.Orden order, joined by "#@#@#@#". Returns an empty list when nothing
    /// matches.
    /// </summary>
    public static IEnumerable<Pictograma> GetPictogramas(int id, SQLiteConnection db = null)
    {
		string BD = "PictogramasDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // All rows of one IdPictograma share their FMV, OrdenTipo and CodTipo values, so this
        // ORDER BY places them next to each other, sorted by text order. The merge loop below
        // depends on that.
        string sql = "SELECT Pictogramas.IdPictograma,Pictogramas.Archivo,TextosPictogramas.Texto AS Texto\r\n" +
                        "FROM PictogramasMed\r\n" +
                        "INNER JOIN TextosPictogramas ON PictogramasMed.IdTexto = TextosPictogramas.IdTexto\r\n" +
                        "INNER JOIN Pictogramas ON TextosPictogramas.IdPictograma = Pictogramas.IdPictograma\r\n" +
                        "WHERE PictogramasMed.Id = " + id + "\r\n" +
                        "ORDER BY Pictogramas.FMV\r\n" +
                        ", Pictogramas.OrdenTipo\r\n" +
                        ", Pictogramas.CodTipo\r\n" +
                        ", Pictogramas.IdPictograma\r\n" +
                        ", TextosPictogramas.Orden ";

        var rst = db.Query<Pictograma>(sql).ToList();
        // When pictogram 3316 is present, the first row of pictogram 2056 is dropped. Only that
        // one row is removed, so any further text rows of 2056 stay and are merged as usual.
        if (rst.FindIndex(picto => picto.IdPictograma == 3316) >= 0)
        {
            int index = rst.FindIndex(picto => picto.IdPictograma == 2056);
            if (index >= 0)
            {
                rst.RemoveAt(index);
            }
        }
        // Folds adjacent rows that have the same IdPictograma. Rows (10,"a"), (10,"b"), (12,"c")
        // give two entries: 10 with "a#@#@#@#b" and 12 with "c". The first row object of each run
        // is changed in place and kept. Rows with the same id that are not adjacent would stay
        // separate.
        var result = new List<Pictograma>();
        if (rst.Count > 0)
        {
            Pictograma pictograma = rst[0];
            for (int i = 1; i < rst.Count; i++)
            {
                if (pictograma.IdPictograma == rst[i].IdPictograma)
                {
                    // Each further text of the current pictogram is appended after the marker
                    // "#@#@#@#", which is the separator the other texts in this class also use.
                    pictograma.Texto = pictograma.Texto + "#@#@#@#" + rst[i].Texto;
                }
                else
                {
                    result.Add(pictograma);
                    pictograma = rst[i];
                }
            }
            result.Add(pictograma);
        }
        return result;
    }

    /// <summary>
    /// Same as GetPictogramas but reads the links from PictogramasPA, and it has no special case
    /// for pictograms 3316 and 2056.
    /// </summary>
    public static IEnumerable<Pictograma> GetPictogramasPA(int id, SQLiteConnection db = null)
    {
		string BD = "PictogramasDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // PictogramasPA is aliased as PictogramasMed so the rest of the query stays word for word
        // the same as in GetPictogramas.
        string sql = "SELECT Pictogramas.IdPictograma,Pictogramas.Archivo,TextosPictogramas.Texto AS Texto\r\n" +
                        "FROM PictogramasPA AS PictogramasMed\r\n" +
                        "INNER JOIN TextosPictogramas ON PictogramasMed.IdTexto = TextosPictogramas.IdTexto\r\n" +
                        "INNER JOIN Pictogramas ON TextosPictogramas.IdPictograma = Pictogramas.IdPictograma\r\n" +
                        "WHERE PictogramasMed.Id = " + id + "\r\n" +
                        "ORDER BY Pictogramas.FMV\r\n" +
                        ", Pictogramas.OrdenTipo\r\n" +
                        ", Pictogramas.CodTipo\r\n" +
                        ", Pictogramas.IdPictograma\r\n" +
                        ", TextosPictogramas.Orden ";

        var rst = db.Query<Pictograma>(sql).ToList();
        var result = new List<Pictograma>();
        if (rst.Count > 0)
        {
            Pictograma pictograma = rst[0];
            for (int i = 1; i < rst.Count; i++)
            {
                if (pictograma.IdPictograma == rst[i].IdPictograma)
                {
                    pictograma.Texto = pictograma.Texto + "#@#@#@#" + rst[i].Texto;
                }
                else
                {
                    result.Add(pictograma);
                    pictograma = rst[i];
                }
            }
            result.Add(pictograma);
        }
        return result;
    }


    /// <summary>
    /// Builds the pictogram list for several ids together. At most one pictogram from the 2001–2003
    /// range and at most one from the 2004–2006 range go first, in that order, and are followed by
    /// the merged list of all other pictograms. The ids are joined into an IN list, so 4 and 9 give
    /// "IN (4,9)".
    /// </summary>
    public static IEnumerable<Pictograma> GetPictogramasPAs(IEnumerable<int> ids, SQLiteConnection db = null)
    {
		string BD = "PictogramasDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        //
        // En la primera query, excluimos los pictogramas que pertenecen a agrupaciones
        //	ambulatorio, hospitalario, etiqueta
        //
        string sql = "SELECT DISTINCT Pictogramas.IdPictograma,Pictogramas.Archivo,TextosPictogramas.Texto AS Texto\r\n" +
                        "FROM PictogramasPA AS PictogramasMed\r\n" +
                        "INNER JOIN TextosPictogramas ON PictogramasMed.IdTexto = TextosPictogramas.IdTexto\r\n" +
                        "INNER JOIN Pictogramas ON TextosPictogramas.IdPictograma = Pictogramas.IdPictograma\r\n" +
                        "WHERE PictogramasMed.Id IN (" + string.Join(",", ids) + ") \r\n" +
                        "AND (Pictogramas.IdPictograma<2001 or Pictogramas.IdPictograma>2006)\r\n" +
                        "ORDER BY Pictogramas.FMV, Pictogramas.OrdenTipo, Pictogramas.CodTipo, Pictogramas.IdPictograma, TextosPictogramas.Orden";

        // The ORDER BY puts every text row of one IdPictograma next to the others, which the merge
        // below depends on, and DISTINCT keeps a text shared by several ids once.
        var rst = db.Query<Pictograma>(sql).ToList();

        //
        // En esta query, seleccionamos aquellass que pertenecen a las agrupaciones
        //	ambulatorio, hospitalario, etiqueta (de uno en uno)
        //
        sql = "SELECT Pictogramas.IdPictograma,Pictogramas.Archivo,TextosPictogramas.Texto AS Texto\r\n" +
                        "FROM PictogramasPA AS PictogramasMed\r\n" +
                        "INNER JOIN TextosPictogramas ON PictogramasMed.IdTexto = TextosPictogramas.IdTexto\r\n" +
                        "INNER JOIN Pictogramas ON TextosPictogramas.IdPictograma = Pictogramas.IdPictograma\r\n" +
                        "WHERE PictogramasMed.Id IN (" + string.Join(",", ids) + ")\r\n" +
                        "\t\tAND (Pictogramas.IdPictograma>=2001 AND Pictogramas.IdPictograma<=2003)\r\n" +
                        "\t\tORDER BY Pictogramas.IdPictograma DESC\r\n" +
                        "            ";
        // Descending order plus FirstOrDefault keeps only the highest matching IdPictograma in
        // 2001–2003, or null when none matches. For example, if 2001 and 2003 both match, 2003 is
        // kept.
        Pictograma pictogramaInicial = db.Query<Pictograma>(sql).ToList().FirstOrDefault();

        sql = "SELECT Pictogramas.IdPictograma,Pictogramas.Archivo,TextosPictogramas.Texto AS Texto\r\n" +
                        "FROM PictogramasPA AS PictogramasMed\r\n" +
                        "INNER JOIN TextosPictogramas ON PictogramasMed.IdTexto = TextosPictogramas.IdTexto\r\n" +
                        "INNER JOIN Pictogramas ON TextosPictogramas.IdPictograma = Pictogramas.IdPictograma\r\n" +
                        "WHERE PictogramasMed.Id IN (" + string.Join(",", ids) + ")\r\n" +
                        "\t\tAND (Pictogramas.IdPictograma>=2004 AND Pictogramas.IdPictograma<=2006)\r\n" +
                        "\t\tORDER BY Pictogramas.IdPictograma DESC\r\n" +
                        "            ";
        // Same selection for the 2004–2006 range: the highest match or null. Because the first
        // query excluded the whole 2001–2006 range, these pictograms cannot appear twice in the
        // result.
        Pictograma pictogramaTerminal = db.Query<Pictograma>(sql).ToList().FirstOrDefault();

        var result = new List<Pictograma>();
        // A range with no match adds nothing, so the result may start directly with the merged
        // pictograms.
        if(pictogramaInicial!=null)
        {
            result.Add(pictogramaInicial);
        }
        if (pictogramaTerminal != null)
        {
            result.Add(pictogramaTerminal);
        }
        if (rst.Count > 0)
        {
            Pictograma pictograma = rst[0];
            for (int i = 1; i < rst.Count; i++)
            {
                if (pictograma.IdPictograma == rst[i].IdPictograma)
                {
                    pictograma.Texto = pictograma.Texto + "#@#@#@#" + rst[i].Texto;
                }
                else
                {
                    result.Add(pictograma);
                    pictograma = rst[i];
                }
            }
            result.Add(pictograma);
        }
        return result;
    }
    /// <summary>
    /// Returns the pharmaceutical data items that the DatosAutonomicos table links to medicine id
    /// within region idCCAA. Each row is mapped onto a DatoFarmaceutico, and a pictogram path is
    /// added when one exists.
    /// </summary>
    public static IEnumerable<DatoFarmaceutico> GetDatosAutonomicos(int id, int idCCAA, SQLiteConnection db = null)
	{
		string BD = "DatosFarmaDB.db";
		if (db == null)
		{
			db = GetDB(BD);
		}

		// The LEFT JOIN keeps data items that have no pictogram. For those, SQLite's || with NULL
		// gives a NULL Archivo, and no path is produced.
		string sql = "SELECT DatosFarma.*, './Pictogramas/' || PictogramasDF.Archivo AS Archivo\r\n" +
						"FROM DatosAutonomicos DF\r\n" +
						"INNER JOIN DatosFarma ON DatosFarma.CodigoDato = DF.CodigoDato\r\n" +
						"LEFT JOIN PictogramasDF ON DF.CodigoDato = PictogramasDF.CodigoDato\r\n" +
						"WHERE DF.Id = " + id + "\r\n" +
						"AND DF.IdCCAA = " + idCCAA;

		return db.Query<DatoFarmaceutico>(sql).ToList(); 
	}

	/// <summary>
	/// Same as GetDatosAutonomicos but reads from DatosNacionales and filters on id alone.
	/// </summary>
	public static IEnumerable<DatoFarmaceutico> GetDatosNacionales(int id, SQLiteConnection db = null)
	{
		string BD = "DatosFarmaDB.db";
		if (db == null)
		{
			db = GetDB(BD);
		}

		string sql = "SELECT DatosFarma.*, './Pictogramas/' || PictogramasDF.Archivo AS Archivo\r\n" +
						"FROM DatosNacionales DF\r\n" +
						"INNER JOIN DatosFarma ON DatosFarma.CodigoDato = DF.CodigoDato\r\n" +
						"LEFT JOIN PictogramasDF ON DF.CodigoDato = PictogramasDF.CodigoDato\r\n" +
						"WHERE DF.Id = " + id;

		return db.Query<DatoFarmaceutico>(sql).ToList();
	}

	/// <summary>
	/// Returns the general data row of medicine id, or null when none exists. The same row is read
	/// twice: once as FichaSimpleMUH for the typed fields and once as FichaFechasMUH, which holds
	/// the date columns as text. Each non-empty date text is parsed and copied into the first
	/// object.
	/// </summary>
	public static FichaSimpleMUH GetDatosGeneralesMed(int id, SQLiteConnection db = null)
	{
		string BD = "DatosGeneralesMedDB.db";
		if (db == null)
		{
			db = GetDB(BD);
		}

		string sql = "SELECT DG.*\r\n" +
						"FROM DatosGeneralesMed DG\r\n" +
						"WHERE DG.Id = " + id;
        // Sustituible is trimmed of surrounding white space, so comparisons against it are not
        // affected by padding in the column.
        FichaSimpleMUH rst = db.Query<FichaSimpleMUH>(sql).FirstOrDefault();
        if (rst != null && rst.Sustituible != null)
        {
            rst.Sustituible = rst.Sustituible.Trim();
        }

        // This runs the same SQL again on the same connection, so rstFecha is found only when rst
        // was found as well. That is why rst is used below without its own null check.
        FichaFechasMUH rstFecha = db.Query<FichaFechasMUH>(sql).FirstOrDefault();
        if (rstFecha != null)
        {
            DateTime dFecha;
            if (rstFecha.FechaAutorizacion != null && rstFecha.FechaAutorizacion != "")
            {
                // The TryParse result is not checked. Text that does not parse leaves dFecha at
                // the default DateTime, and that value is assigned. Null or empty texts are
                // skipped and leave the field unchanged.
                DateTime.TryParse(rstFecha.FechaAutorizacion, out dFecha);
                rst.FechaAutorizacion = dFecha;
            }
            if (rstFecha.FechaBaja != null && rstFecha.FechaBaja != "")
            {
                DateTime.TryParse(rstFecha.FechaBaja, out dFecha);
                rst.FechaBaja = dFecha;
            }
            if (rstFecha.FechaComercializacion != null && rstFecha.FechaComercializacion != "")
            {
                DateTime.TryParse(rstFecha.FechaComercializacion, out dFecha);
                rst.FechaComercializacion = dFecha;
            }
            if (rstFecha.FechaInclusionSNS != null && rstFecha.FechaInclusionSNS != "")
            {
                DateTime.TryParse(rstFecha.FechaInclusionSNS, out dFecha);
                rst.FechaInclusionSNS = dFecha;
            }
            if (rstFecha.FechaBajaInclusionFinanIndiv != null && rstFecha.FechaBajaInclusionFinanIndiv != "")
            {
                DateTime.TryParse(rstFecha.FechaBajaInclusionFinanIndiv, out dFecha);
                rst.FechaBajaInclusionFinanIndiv = dFecha;
            }
            if (rstFecha.FechaExclusionSNS != null && rstFecha.FechaExclusionSNS != "")
            {
                DateTime.TryParse(rstFecha.FechaExclusionSNS, out dFecha);
                rst.FechaExclusionSNS = dFecha;
            }
        }

        return rst;
    }

    /// <summary>
    /// Returns the Laboratorios row with the given Id, or null when none exists.
    /// </summary>
    public static Laboratorio GetLaboratorio(int id, SQLiteConnection db = null)
    {
		string BD = "LaboratoriosDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        string sql = "SELECT Laboratorios.*\r\n" +
                        "FROM Laboratorios\r\n" +
                        "WHERE Id = " + id;

        Laboratorio result = db.Query<Laboratorio>(sql).FirstOrDefault();
        if (result != null && result.Direccion != null)
        {
            // Double quotes in Direccion are turned into single quotes, so the text a"b becomes
            // a'b.
            result.Direccion = result.Direccion.Replace("\"", "'");
        }

        return result;
    }

    /// <summary>
    /// Returns the FormasFarma row with the given Id, or null when none exists.
    /// </summary>
    public static FormaFarmaceutica GetFormaFarma(int id, SQLiteConnection db = null)
    {
		string BD = "FormasFarmaDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        string sql = "SELECT FormasFarma.*\r\n" +
                        "FROM FormasFarma\r\n" +
                        "WHERE Id = " + id;

        return db.Query<FormaFarmaceutica>(sql).FirstOrDefault();
    }

    /// <summary>
    /// Returns the EstadosAuto row whose IdEstado equals id, or null when none exists.
    /// </summary>
    public static EstadoAutorizacion GetEstadoAuto(int id, SQLiteConnection db = null)
    {
		string BD = "TablasAuxDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        string sql = "SELECT EstadosAuto.*\r\n" +
                        "FROM EstadosAuto\r\n" +
                        "WHERE IdEstado = " + id;

        return db.Query<EstadoAutorizacion>(sql).FirstOrDefault();
    }

    /// <summary>
    /// Looks up a nomenclator status by its text code. The code is passed as a bound ? parameter
    /// instead of being pasted into the SQL, and the method returns null when nothing matches.
    /// </summary>
    public static EstadoNomenclator GetEstadoNom(string id, SQLiteConnection db = null)
    {
		string BD = "TablasAuxDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // A null id is turned into empty text, so the bound parameter is always a string and the
        // query matches only rows whose code is that empty text.
        if (id == null)
            id = "";

        string sql = "SELECT EstadosNom.*\r\n" +
                        "FROM EstadosNom\r\n" +
                        "WHERE CodEstado = ?";

        return db.Query<EstadoNomenclator>(sql, id).FirstOrDefault();
    }

    public static ConjuntoReferencia GetConjuntoRef(string id, SQLiteConnection db = null)
    {
		string BD = "TablasAuxDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }
        if (id == null)
            id = "";

        string sql = "SELECT ConjuntosRef.*\r\n" +
                        "FROM ConjuntosRef\r\n" +
                        "WHERE Codigo = ?";

        return db.Query<ConjuntoReferencia>(sql, id).FirstOrDefault();
    }

    /// <summary>
    /// Returns the pop-up texts linked to medicine id. Each Texto has its line breaks normalized
    /// and then replaced by "#@#@#@#" markers, and URL holds the pictogram path.
    /// </summary>
    public static IEnumerable<Emergente> GetEmergentes(int id, SQLiteConnection db = null)
    {
		string BD = "EmergentesDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        string sql = "Select Id, Titulo, Texto, './Pictogramas/' || Archivo As URL\r\n" +
                        "from TextosEmergentes inner join TextosEmergentesMed on TextosEmergentes.IdTexto = TextosEmergentesMed.IdTexto\r\n" +
                        "where TextosEmergentesMed.Id = " + id;

        
        List<Emergente> lstEmergente = db.Query<Emergente>(sql).ToList();
        
        if (lstEmergente!=null)
        {
            foreach (var emergente in lstEmergente)
            {
                // Double quotes become single quotes, as in GetLaboratorio.
                emergente.Texto = emergente.Texto.Replace("\"", "'");
            
                // Windows breaks must be reduced to "\r" before lone "\n" characters become "\r".
                // In the other order, each "\r\n" would turn into two breaks.
                emergente.Texto = emergente.Texto.Replace("\r\n", "\r");

                emergente.Texto = emergente.Texto.Replace("\n", "\r");
                // At this point every line break is a single "\r", and each one is now widened to
                // "\r\n".
                emergente.Texto = emergente.Texto.Replace("\r", "\r\n");

                // Each break is doubled, and then runs of four or three breaks are cut back to
                // two. Both "a\nb" and "a\n\nb" therefore end as "a", two breaks, "b".
                emergente.Texto = emergente.Texto.Replace("\r\n", "\r\n\r\n");
                emergente.Texto = emergente.Texto.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
                emergente.Texto = emergente.Texto.Replace("\r\n\r\n\r\n", "\r\n\r\n");

                // Each remaining break becomes one marker, so the "a\nb" example ends as
                // "a#@#@#@##@#@#@#b".
                emergente.Texto = emergente.Texto.Replace("\r\n", "#@#@#@#");
            }
        }

        return lstEmergente;
    }

    /// <summary>
    /// Returns the sections of medicine id in Orden order, with the codes FGEN, ANA and IDEN left
    /// out. A built "Información general" entry with anchor GEN is always put first, even when the
    /// query finds nothing.
    /// </summary>
    public static IEnumerable<Apartado> GetApartados(int id, SQLiteConnection db = null)
    {
		string BD = "ApartadosDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // The section code is also returned as Ancla, which is the anchor of the section.
        var sql = "SELECT Apartados.*, Apartados.CodApartado AS Ancla\r\n" +
                "FROM ApartadosMed \r\n" +
                "INNER JOIN Apartados on Apartadosmed.CodApartado = Apartados.CodApartado \r\n" +
                "WHERE IdMed = " + id + "\r\n" +
                "AND NOT ApartadosMed.CodApartado IN ('FGEN','ANA','IDEN')\r\n" +
                "ORDER BY Orden ";

        var lista = db.Query<Apartado>(sql).ToList();
        if(lista==null)        
            lista = new List<Apartado>();
        // This entry is inserted at index 0 after the sorted rows are read. It stays first
        // whatever Orden values the rows have, and its Orden of 1 does not affect its position.
        Apartado apartado = new Apartado();
        apartado.Ancla = "GEN";
        apartado.Orden = 1;
        apartado.Titulo = "Información general";
        lista.Insert(0,apartado);


        return lista;
    }

    /// <summary>
    /// Same as GetApartados, but the sections come from ApartadosPA, filtered on its Id column.
    /// </summary>
    public static IEnumerable<Apartado> GetApartadosPA(int id, SQLiteConnection db = null)
    {
		string BD = "ApartadosDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        string sql = "SELECT Apartados.*\r\n" +
                        ", CASE WHEN Apartados.CodApartado='FGEN' THEN 'FGENPA' ELSE Apartados.CodApartado END AS Ancla\r\n" +
                        "FROM ApartadosPA \r\n" +
                        "INNER JOIN Apartados on ApartadosPA.CodApartado = Apartados.CodApartado \r\n" +
                        "WHERE Id = " + id + "\r\n" +
                        "AND NOT ApartadosPA.CodApartado IN ('FGEN','ANA','IDEN')\r\n" +
                        "ORDER BY Orden ";

        var lista = db.Query<Apartado>(sql).ToList();
        if (lista == null)
            lista = new List<Apartado>();
        Apartado apartado = new Apartado();
        apartado.Ancla = "GEN";
        apartado.Orden = 1;
        apartado.Titulo = "Información general";
        lista.Insert(0, apartado);


        return lista;
    }

    /// <summary>
    /// Returns the sections found for any of the ids, with each section listed once. The codes
    /// TEXT, FGEN, ANA and IDEN are left out. When incluyeDopa is true, a DOP "Dopaje" section is
    /// added with Orden 25, and the GEN entry is put first as in GetApartados.
    /// </summary>
    public static IEnumerable<Apartado> GetApartadosASO(IEnumerable<int> ids, bool incluyeDopa=false, SQLiteConnection db = null)
    {
		string BD = "ApartadosDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        string sql = "SELECT Apartados.CodApartado, Apartados.Titulo, Apartados.Orden\r\n" +
                        ", CASE WHEN Apartados.CodApartado='ANA' THEN 'ANAASO' ELSE Apartados.CodApartado END AS Ancla\r\n" +
                        "FROM ApartadosPA \r\n" +
                        "INNER JOIN Apartados on ApartadosPA.CodApartado = Apartados.CodApartado \r\n"+
                        "WHERE Apartados.CodApartado <> 'TEXT'\r\n"+
                        "AND Id in("+ string.Join(",",ids.ToArray()) + ") \r\n" +
                        "AND NOT ApartadosPA.CodApartado IN('FGEN','ANA','IDEN')\r\n" 
            ;
        // The GROUP BY folds a section that is linked to several ids into one row. For example,
        // ids 4 and 9 that both have one section give a single row for it.
        sql += "  GROUP BY Apartados.CodApartado, Apartados.Titulo, Apartados.Orden ";
        if (incluyeDopa)
        {
            // The literal row gives values for the four selected columns in order: CodApartado,
            // Titulo, Orden and Ancla. The ORDER BY appended next sorts the whole UNION, so the
            // Dopaje row lands among the others by its Orden of 25.
            sql += "\r\n" +
                    "                    UNION SELECT 'DOP', 'Dopaje', 25, 'DOP'\r\n" +
                    "                ";
        }
        sql += "  ORDER BY Orden ";

        var lista = db.Query<Apartado>(sql).ToList();
        if (lista == null)
            lista = new List<Apartado>();
        Apartado apartado = new Apartado();
        apartado.Ancla = "GEN";
        apartado.Orden = 1;
        apartado.Titulo = "Información general";
        lista.Insert(0, apartado);


        return lista;
    }

    /// <summary>
    /// Returns the compositions of medicine id, each filled with its active components and one or
    /// two excipient lists together with their headings.
    /// </summary>
    public static IEnumerable<Composicion> GetComposiciones(int id, SQLiteConnection db = null)
    {
		string BD = "ComposicionesDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // The LEFT JOIN keeps compositions that have no title, and the CASE turns their missing
        // title into empty text, so Nombre is never null.
        string sql = "select Composiciones.IdCompos\r\n" +
                    ",Case when TitulosComposiciones.Titulo IS Null then '' else TitulosComposiciones.Titulo end as Nombre\r\n" +
                    "from Composiciones\r\n" +
                    "left join TitulosComposiciones on Composiciones.IdCompos = TitulosComposiciones.IdCompos\r\n" +
                    "where Composiciones.IdMed = " + id + " ";
        var listcompos = db.Query<Composicion>(sql);

        if (listcompos == null)
            listcompos = new List<Composicion>();

        // The objects are filled in place, and the same list is returned afterwards.
        foreach (Composicion compos in listcompos)
        { 
            compos.Componentes = GetComponentes(compos.IdCompos, db);

            // Only the first two groups are used. Any further group adds nothing to the
            // composition.
            var grupos = GetGruposExcipientes(compos.IdCompos, db);
            if (grupos.ToList().Count > 0)
            {
                var comunes = GetExcipientes(compos.IdCompos);
                // The composition's own excipients are combined with those of the group.
                // GetExcipientes receives the group's IdGrupo, which it matches against
                // Excipientes.IdCompos. With group titles T1 and T2, the headings become
                // "Excipientes T1" and "Excipientes T2".
                compos.Excipientes = comunes.Union(GetExcipientes(grupos.ElementAt(0).IdGrupo));
                compos.NombreExcipientes = "Excipientes " + grupos.ElementAt(0).Titulo;
                if (grupos.ToList().Count > 1)
                {
                    compos.ExcipientesB = comunes.Union(GetExcipientes(grupos.ElementAt(1).IdGrupo));
                    compos.NombreExcipientesB = "Excipientes " + grupos.ElementAt(1).Titulo;
                }
            }
            else
            {

                // Without groups there is a single list with the plain heading "Excipientes".
                compos.Excipientes = GetExcipientes(compos.IdCompos);
                compos.NombreExcipientes = "Excipientes";
            }
        }

        return listcompos;
       
    }

    /// <summary>
    /// Returns the active components of composition id, with the trailing spaces trimmed from each
    /// text column.
    /// </summary>
    public static IEnumerable<Componente> GetComponentes(int id, SQLiteConnection db = null)
    {
		string BD = "ComposicionesDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // The INNER JOIN drops any component whose IdPA is not found in PAsCompos. The LEFT JOINs
        // leave salt, unit and Info null when they are missing, and a component with several
        // observations gives one row per observation.
        string sql = "Select PAsCompos.IdPA As IdPrincipioActivo\r\n" +
                    ", Rtrim(PAsCompos.PA) As PrincipioActivo\r\n" +
                    ", SalesCompos.IdSal \r\n" +
                    ", Rtrim(SalesCompos.Sal) As Sal\r\n" +
                    ", Componentes.Cant As Cantidad\r\n" +
                    ", Rtrim(UnidadesCompos.IdUnidad) as CodUnidad\r\n" +
                    ", Rtrim(UnidadesCompos.Unidad) As Unidad\r\n" +
                    ", RTRIM(ObservacionesComponentes.Observacion) as Info\r\n" +
                    "from Componentes \r\n" +
                    "inner join PAsCompos on Componentes.IdPA = PAsCompos.IdPA\r\n" +
                    "left join SalesCompos on Componentes.IdSal = SalesCompos.IdSal\r\n" +
                    "left join UnidadesCompos on Componentes.IdUnid = UnidadesCompos.IdUnidad\r\n" +
                    "left join ObservacionesComponentesRel on ObservacionesComponentesRel.IdComponente = Componentes.IdComponente\r\n" +
                    "left join ObservacionesComponentes on ObservacionesComponentes.IdObservacion = ObservacionesComponentesRel.IdObservacion\r\n" +
                    "where Componentes.IdCompos = " + id + " ";

        var componentes = db.Query<Componente>(sql);
        if (componentes == null)
            componentes = new List<Componente>();

        return componentes;
    }

    /// <summary>
    /// Returns the excipients that Excipientes stores under IdCompos = id. The same column is
    /// matched whether id is a composition id or a group id.
    /// </summary>
    public static IEnumerable<Componente> GetExcipientes(int id, SQLiteConnection db = null)
    {
		string BD = "ComposicionesDB.db";
        if (db == null)
        {
            db = GetDB(BD);
        }

        // Excipientes is aliased as Componentes so this query keeps the same joins and column
        // names as GetComponentes and maps onto the same Componente type.
        string sql = "Select PAsCompos.IdPA As IdPrincipioActivo\r\n" +
                            ", Rtrim(PAsCompos.PA) As PrincipioActivo\r\n" +
                            ", SalesCompos.IdSal \r\n" +
                            ", Rtrim(SalesCompos.Sal) As Sal\r\n" +
                            ", Componentes.Cant As Cantidad\r\n" +
                            ", Rtrim(UnidadesCompos.IdUnidad) as CodUnidad\r\n" +
                            ", Rtrim(UnidadesCompos.Unidad) As Unidad\r\n" +
                            ", RTRIM(ObservacionesComponentes.Observacion) as Info\r\n" +
                            "from Excipientes As Componentes \r\n" +
                            "inner join PAsCompos on Componentes.IdPA = PAsCompos.IdPA\r\n" +
                            "left join SalesCompos on Componentes.IdSal = SalesCompos.IdSal\r\n" +
                            "left join UnidadesCompos on Componentes.IdUnid = UnidadesCompos.IdUnidad\r\n" +
                            "left join ObservacionesComponentesRel on ObservacionesComponentesRel.IdComponente = Componentes.IdComponente\r\n" +
                            "left join ObservacionesComponentes on ObservacionesComponentes.IdObservacion = ObservacionesComponentesRel.IdObservacion\r\n" +
                            "where Componentes.IdCompos = " + id + " ";
        var excipientes = db.Query<Componente>(sql);
        if (excipientes == null)
            excipientes = new List<Componente>();

        return excipientes;
    }
}
