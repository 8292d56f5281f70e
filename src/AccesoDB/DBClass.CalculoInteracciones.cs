/*
 * Reads drug-interaction, active-ingredient, synonym and medicine data from several SQLite
 * database files and shapes the rows for display. Most query methods accept an optional connection
 * and, when given none, get one from GetDB for the file that holds their table; ids and id lists
 * are written into the SQL text as numbers. Interaction queries return InteraccionSimple rows with
 * two sides, 1 and 2, each labelled with a record type code and description. ActualizaSeleccion1,
 * ActualizaSeleccion2 and GetDatosRegistroPorIdInter relabel a side from the numeric range of a
 * selected id, resolving names through GetNombreInteractor, which tries Interactores first and
 * then Medicamentos. Text lookups normalise line breaks into a marker sequence, and medicine
 * listings are enriched by RellenaIntoleranciasMed and then RellenaAmbitoHyNotificado.
 */
using SQLite;
using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    internal static partial class DBClass
    {


        
        /// <summary>
        /// Returns the interactions involving active ingredient id, whichever column of
        /// InteraccionesPA holds it. The first SELECT matches id against COD1A and the second
        /// against COD2A, so side 1 always follows COD1A and id may land on side 2. Both sides are
        /// labelled 'Principio activo' and 'PAH' with Tip 'E'. UNION removes identical rows, so a
        /// pair whose two codes both equal id comes back once. The LEFT JOINs keep interactions
        /// that have no semaphore, measure, nature or significance entry, leaving those
        /// descriptions null. The INNER JOINs drop pairs whose other code has no row in
        /// Interactores.
        /// </summary>
        public static IEnumerable<InteraccionSimple> CalculaInteraccionesPA(int id, SQLiteConnection? db = null) 
        {
            string nombreBase = "InteraccionesDB.db";

            // A caller running several queries can pass its own connection. Otherwise GetDB
            // supplies one for InteraccionesDB.db.
            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            // id is formatted into both SELECTs. In each one, the ON clause fixes that interactor
            // to id and also ties it to its InteraccionesPA column, so both conditions are needed
            // to pick the right rows.
            string sql =
                            @"SELECT INTSEMAFORO.IdValor As IdSemaforo,
                                INTSEMAFORO.DesValor AS DesSemaforo,
                                PA1.Codigo as IdSel1,
                                RTRIM(PA1.Valor) AS TxtSel1,
                                'Principio activo' AS TipoRegistro1,
                                'PAH' AS CodTipoRegistro1,
                                'E' AS Tip1,
                                InteraccionesPA.COD1A AS IdPA1,
                                RTRIM(PA1.Valor) AS PA1,
                                PA2.Codigo as IdSel2,
                                RTRIM(PA2.Valor) AS TxtSel2,
                                'Principio activo' AS TipoRegistro2,
                                'PAH' AS CodTipoRegistro2,
                                'E' AS Tip2,
                                InteraccionesPA.COD2A AS IdPA2,
                                RTRIM(PA2.Valor) AS PA2,
                                RTRIM(INTERAS.TITULO) AS Titulo,
                                INTERAS.INTSEN AS Sentido,
                                INTERAS.INTMED AS IdMedidas,
                                RTRIM(INTMED.NOMBRE) AS Medidas,
                                INTERAS.INTNAT AS IdNaturaleza,
                                INTNAT.NOMBRE AS Naturaleza,
                                INTERAS.INTSIG AS IdSignificacion,
                                INTSIG.NOMBRE AS Significacion,
                                INTERAS.EFECTO As IdEfecto,
                                INTERAS.MECANISMO As IdMecanismo,
                                INTERAS.IMPORTANCIA AS IdImportancia,
                                INTERAS.EVIDENCIAS AS IdEvidencias,
                                INTERAS.REFERENCIAS AS IdReferencias
                            FROM Interacciones AS INTERAS
							INNER JOIN InteraccionesPA on INTERAS.Id = InteraccionesPA.IdInteraccion
                            INNER JOIN Interactores AS PA1 ON PA1.Codigo = " + id.ToString() +
" AND PA1.Codigo = InteraccionesPA.COD1A  " +
@"INNER JOIN Interactores AS PA2 ON PA2.Codigo = InteraccionesPA.COD2A
                            LEFT JOIN INTSEMAFORO ON INTSEMAFORO.IdValor = INTERAS.INTSEM
                            LEFT JOIN INTMED ON INTMED.INTMED = INTERAS.INTMED
                            LEFT JOIN INTNAT ON INTNAT.INTNAT = INTERAS.INTNAT
                            LEFT JOIN INTSIG ON INTSIG.INTSIG = INTERAS.INTSIG 
                        UNION
                        SELECT INTSEMAFORO.IdValor As IdSemaforo,
                                INTSEMAFORO.DesValor AS DesSemaforo,
                                PA1.Codigo as IdSel1,
                                RTRIM(PA1.Valor) AS TxtSel1,
                                'Principio activo' AS TipoRegistro1,
                                'PAH' AS CodTipoRegistro1,
                                'E' AS Tip1,
                                InteraccionesPA.COD1A AS IdPA1,
                                RTRIM(PA1.Valor) AS PA1,
                                PA2.Codigo as IdSel2,
                                RTRIM(PA2.Valor) AS TxtSel2,
                                'Principio activo' AS TipoRegistro2,
                                'PAH' AS CodTipoRegistro2,
                                'E' AS Tip2,
                                InteraccionesPA.COD2A AS IdPA2,
                                RTRIM(PA2.Valor) AS PA2,
                                RTRIM(INTERAS.TITULO) AS Titulo,
                                INTERAS.INTSEN AS Sentido,
                                INTERAS.INTMED AS IdMedidas,
                                RTRIM(INTMED.NOMBRE) AS Medidas,
                                INTERAS.INTNAT AS IdNaturaleza,
                                INTNAT.NOMBRE AS Naturaleza,
                                INTERAS.INTSIG AS IdSignificacion,
                                INTSIG.NOMBRE AS Significacion,
                                INTERAS.EFECTO As IdEfecto,
                                INTERAS.MECANISMO As IdMecanismo,
                                INTERAS.IMPORTANCIA AS IdImportancia,
                                INTERAS.EVIDENCIAS AS IdEvidencias,
                                INTERAS.REFERENCIAS AS IdReferencias
                            FROM Interacciones as INTERAS 
							INNER JOIN InteraccionesPA on INTERAS.Id = InteraccionesPA.IdInteraccion
                            INNER JOIN Interactores AS PA2 ON PA2.Codigo = " + id.ToString() +
" AND PA2.Codigo = InteraccionesPA.COD2A " +
@"INNER JOIN Interactores AS PA1 ON PA1.Codigo = InteraccionesPA.COD1A
                            LEFT JOIN INTSEMAFORO ON INTSEMAFORO.IdValor = INTERAS.INTSEM
                            LEFT JOIN INTMED ON INTMED.INTMED = INTERAS.INTMED
                            LEFT JOIN INTNAT ON INTNAT.INTNAT = INTERAS.INTNAT
                            LEFT JOIN INTSIG ON INTSIG.INTSIG = INTERAS.INTSIG
                            ";

            // sqlite-net maps result columns to InteraccionSimple properties by name, so every AS
            // alias above must match a property name. Renaming either side breaks the mapping.
            return db!.Query<InteraccionSimple>(sql);
        }

        /// <summary>
        /// Finds interactions between the medicine or association idMed, represented by its active
        /// ingredients pas, and any other ingredient. In the first SELECT the medicine takes side
        /// 1: IdSel1 is idMed, and TxtSel1 and CodTipoRegistro1 come from parameters. IdPA1 and PA1
        /// still hold the matched ingredient, so the row shows both the medicine and the ingredient
        /// that caused the match. The second SELECT does the same for side 2 when the ingredient
        /// sits in COD2A. pas is joined into both IN lists, for example [12, 40] becomes "12,40".
        /// </summary>
        public static IEnumerable<InteraccionSimple> CalculaInteraccionesMedAso(int idMed, string nombre, string codTipo, List<int> pas, SQLiteConnection? db = null)
        {
            string nombreBase = "InteraccionesDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }
            // Only "ASOH" gives "Asociación". Any other code, including "MUH" or null, keeps
            // "Medicamento uso humano". The chosen text is always one of these two fixed strings,
            // quoted straight into the SQL.
            string tipoRegistro = "Medicamento uso humano";
            if (codTipo == "ASOH") tipoRegistro = "Asociación" ;


            // The four ? placeholders appear in this order: TxtSel1, CodTipoRegistro1, TxtSel2,
            // CodTipoRegistro2. They are bound by position in the return statement, so adding or
            // reordering a ? means changing the argument list too.
            string sql =
                            @"SELECT INTSEMAFORO.IdValor As IdSemaforo,
                                INTSEMAFORO.DesValor AS DesSemaforo,
                                " + idMed.ToString() +@" as IdSel1,
                                ? AS TxtSel1,
                                '" + tipoRegistro + @"' AS TipoRegistro1,
                                ? AS CodTipoRegistro1,
                                'E' AS Tip1,
                                InteraccionesPA.COD1A AS IdPA1,
                                RTRIM(PA1.Valor) AS PA1,
                                PA2.Codigo as IdSel2,
                                RTRIM(PA2.Valor) AS TxtSel2,
                                'Principio activo' AS TipoRegistro2,
                                'PAH' AS CodTipoRegistro2,
                                'E' AS Tip2,
                                InteraccionesPA.COD2A AS IdPA2,
                                RTRIM(PA2.Valor) AS PA2,
                                RTRIM(INTERAS.TITULO) AS Titulo,
                                INTERAS.INTSEN AS Sentido,
                                INTERAS.INTMED AS IdMedidas,
                                RTRIM(INTMED.NOMBRE) AS Medidas,
                                INTERAS.INTNAT AS IdNaturaleza,
                                INTNAT.NOMBRE AS Naturaleza,
                                INTERAS.INTSIG AS IdSignificacion,
                                INTSIG.NOMBRE AS Significacion,
                                INTERAS.EFECTO As IdEfecto,
                                INTERAS.MECANISMO As IdMecanismo,
                                INTERAS.IMPORTANCIA AS IdImportancia,
                                INTERAS.EVIDENCIAS AS IdEvidencias,
                                INTERAS.REFERENCIAS AS IdReferencias
                            FROM Interacciones as INTERAS 
							INNER JOIN InteraccionesPA on INTERAS.Id = InteraccionesPA.IdInteraccion
                            INNER JOIN Interactores AS PA1 ON PA1.Codigo IN (" + 
                            string.Join(",", pas.Select(n => n.ToString()).ToArray()) +
                            @") AND PA1.Codigo = InteraccionesPA.COD1A
                            INNER JOIN Interactores AS PA2 ON PA2.Codigo = InteraccionesPA.COD2A
                            LEFT JOIN INTSEMAFORO ON INTSEMAFORO.IdValor = INTERAS.INTSEM
                            LEFT JOIN INTMED ON INTMED.INTMED = INTERAS.INTMED
                            LEFT JOIN INTNAT ON INTNAT.INTNAT = INTERAS.INTNAT
                            LEFT JOIN INTSIG ON INTSIG.INTSIG = INTERAS.INTSIG
                        UNION
                        SELECT INTSEMAFORO.IdValor As IdSemaforo,
                                INTSEMAFORO.DesValor AS DesSemaforo,
                                PA1.Codigo as IdSel1,
                                RTRIM(PA1.Valor) AS TxtSel1,
                                'Principio activo' AS TipoRegistro1,
                                'PAH' AS CodTipoRegistro1,
                                'E' AS Tip1,
                                InteraccionesPA.COD1A AS IdPA1,
                                RTRIM(PA1.Valor) AS PA1,
                                " + idMed.ToString() + @" as IdSel2,
                                ? AS TxtSel2,
                                '" + tipoRegistro + @"' AS TipoRegistro2,
                                ? AS CodTipoRegistro2,
                                'E' AS Tip2,
                                InteraccionesPA.COD2A AS IdPA2,
                                RTRIM(PA2.Valor) AS PA2,
                                RTRIM(INTERAS.TITULO) AS Titulo,
                                INTERAS.INTSEN AS Sentido,
                                INTERAS.INTMED AS IdMedidas,
                                RTRIM(INTMED.NOMBRE) AS Medidas,
                                INTERAS.INTNAT AS IdNaturaleza,
                                INTNAT.NOMBRE AS Naturaleza,
                                INTERAS.INTSIG AS IdSignificacion,
                                INTSIG.NOMBRE AS Significacion,
                                INTERAS.EFECTO As IdEfecto,
                                INTERAS.MECANISMO As IdMecanismo,
                                INTERAS.IMPORTANCIA AS IdImportancia,
                                INTERAS.EVIDENCIAS AS IdEvidencias,
                                INTERAS.REFERENCIAS AS IdReferencias
                            FROM Interacciones as INTERAS 
							INNER JOIN InteraccionesPA on INTERAS.Id = InteraccionesPA.IdInteraccion
                            INNER JOIN Interactores AS PA2 ON PA2.Codigo IN (" +
                            string.Join(",", pas.Select(n => n.ToString()).ToArray()) +
                            @") AND PA2.Codigo = InteraccionesPA.COD2A 
                            INNER JOIN Interactores AS PA1 ON PA1.Codigo = InteraccionesPA.COD1A
                            LEFT JOIN INTSEMAFORO ON INTSEMAFORO.IdValor = INTERAS.INTSEM
                            LEFT JOIN INTMED ON INTMED.INTMED = INTERAS.INTMED
                            LEFT JOIN INTNAT ON INTNAT.INTNAT = INTERAS.INTNAT
                            LEFT JOIN INTSIG ON INTSIG.INTSIG = INTERAS.INTSIG
                            ";

            // nombre and codTipo are each bound twice, once per SELECT. A null is sent as an empty
            // string rather than SQL NULL.
            return db!.Query<InteraccionSimple>(sql, nombre ?? "", codTipo ?? "", nombre ?? "", codTipo ?? "");
        }

        /// <summary>
        /// Returns the interactions where both ingredients belong to pas, which checks a set of
        /// ingredients against itself. For example, with pas [10, 20, 30] the pair COD1A=20,
        /// COD2A=10 is returned, but 20 with 99 is not. One SELECT is enough because both columns
        /// are filtered by the same list. No IdSel, TxtSel or TipoRegistro columns are selected, so
        /// those InteraccionSimple properties keep their defaults until ActualizaSeleccion1 or
        /// ActualizaSeleccion2 fills them.
        /// </summary>
        public static IEnumerable<InteraccionSimple> CalculaInteracciones(List<int> pas, SQLiteConnection? db = null)
        {
            string nombreBase = "InteraccionesDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            string sql =
                            @"SELECT INTSEMAFORO.IdValor As IdSemaforo,
                                INTSEMAFORO.DesValor AS DesSemaforo,
                                'E' AS Tip1,
                                InteraccionesPA.COD1A AS IdPA1,
                                RTRIM(PA1.Valor) AS PA1,
                                'E' AS Tip2,
                                InteraccionesPA.COD2A AS IdPA2,
                                RTRIM(PA2.Valor) AS PA2,
                                RTRIM(INTERAS.TITULO) AS Titulo,
                                INTERAS.INTSEN AS Sentido,
                                INTERAS.INTMED AS IdMedidas,
                                RTRIM(INTMED.NOMBRE) AS Medidas,
                                INTERAS.INTNAT AS IdNaturaleza,
                                INTNAT.NOMBRE AS Naturaleza,
                                INTERAS.INTSIG AS IdSignificacion,
                                INTSIG.NOMBRE AS Significacion,
                                INTERAS.EFECTO As IdEfecto,
                                INTERAS.MECANISMO As IdMecanismo,
                                INTERAS.IMPORTANCIA AS IdImportancia,
                                INTERAS.EVIDENCIAS AS IdEvidencias,
                                INTERAS.REFERENCIAS AS IdReferencias
                            FROM Interacciones as INTERAS 
							INNER JOIN InteraccionesPA on INTERAS.Id = InteraccionesPA.IdInteraccion
                            INNER JOIN Interactores AS PA1 ON PA1.Codigo IN (" +
                             string.Join(",", pas.Select(n => n.ToString()).ToArray()) +
    @") AND PA1.Codigo = InteraccionesPA.COD1A
                            INNER JOIN Interactores AS PA2 ON PA2.Codigo IN ("+
                            string.Join(",", pas.Select(n => n.ToString()).ToArray()) +
                            @") AND PA2.Codigo = InteraccionesPA.COD2A
                            LEFT JOIN INTSEMAFORO ON INTSEMAFORO.IdValor = INTERAS.INTSEM
                            LEFT JOIN INTMED ON INTMED.INTMED = INTERAS.INTMED
                            LEFT JOIN INTNAT ON INTNAT.INTNAT = INTERAS.INTNAT
                            LEFT JOIN INTSIG ON INTSIG.INTSIG = INTERAS.INTSIG
                            ";

            return db!.Query<InteraccionSimple>(sql);
        }

        /// <summary>
        /// Resolves a name for id through GetInteractorName. The result is the Interactores name
        /// when one exists, otherwise the medicine name, or an empty string when neither table has
        /// the id.
        /// </summary>
        public static string GetNombreInteractor(int id, SQLiteConnection? db = null)
        {
            return GetInteractorName(id, null);  
        }

        /// <summary>
        /// Maps a synonym code to its active-ingredient code through the SINONIM table in
        /// PActivosDB.db. Only the first matching row is used, and 0 is returned when none matches.
        /// </summary>
        public static int GetPACodigoFromSinoCodigo(int idsino, SQLiteConnection? db = null)
        {
            string nombreBase = "PActivosDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            string sql =
                            @"SELECT CODACT as Codigo, NOMSIN AS Valor FROM SINONIM WHERE CODSIN = " + idsino.ToString() +
                            @"
                            ";

            // FirstOrDefault yields null when SINONIM has no row for idsino. That case is handled
            // below.
            var row = db!.Query<CodigoValor>(sql).FirstOrDefault(); //CUIDADO: PUEDE DEVOLVER NULL
            if (row != null)
            {
                return row.Codigo;
            }
            else
            {
                return 0;
            }
        }

		/// <summary>
		/// Loads several interaction texts in one query, returning a dictionary keyed by IdTexto
		/// with each text normalised as in GetTxtInterById. Ids missing from TextosInter are simply
		/// absent from the result. Repeating an id in the input does not repeat rows, because IN
		/// matches each table row once.
		/// </summary>
		public static Dictionary<int, string> GetTxtsInterByIds(IEnumerable<int> ids, SQLiteConnection? db = null)
		{
			string nombreBase = "InteraccionesDB.db";

			if (db == null)
			{
				db = GetDB(nombreBase);
			}

			string sql =
							@"SELECT IdTexto AS Codigo, RTRIM(TEXTO) AS Valor FROM TextosInter WHERE IdTexto IN ("+
							string.Join( ",", ids.ToArray()) + 
							 @")
                            ";

			var rows = db!.Query<CodigoValor>(sql);

            Dictionary<int, string> ret = new Dictionary<int, string>();
			if(rows != null )
			{
				foreach (var row in rows)
                {
                    // Worked trace for "A\nB\r\nC": CRLF becomes CR, giving "A\nB\rC"; LF becomes
                    // CR, giving "A\rB\rC"; CR becomes CRLF; every CRLF is doubled; nothing needs
                    // collapsing; and each CRLF becomes the marker. The result is "A", two
                    // markers, "B", two markers, "C". One break or two consecutive breaks both end
                    // up as exactly two markers. The collapsing steps only work because they run
                    // after the doubling.
                    string txt = row.Valor;
					// QUITA COMILLAS
					txt = txt.Replace("\"", "'");
					// SUPRIME RETORNOS DE CARRO EN FORMATO WINDOWS QUE MUEVEN A UNA NUEVA LINEA, PERO NO SUELEN TENER SALTO DE LINEA
					txt = txt.Replace("\r\n", "\r");
					// SUPRIME SALTOS DE LINEA QUE NO VAN ACOPLADOS CON RETORNO DE CARRO (FORMATO LINUX)
					txt = txt.Replace("\n", "\r");
					// REEMPLAZA LOS RETORNOS DE CARRO POR FORMATO WINDOWS QUE FUNCIONA EN WINDOWS
					txt = txt.Replace("\r", "\r\n");
					// DUPLICA LOS SALTOS DE LINEA PARA QUE APAREZCA UNA LINEA EN BLANCO ENTRE LINEAS
					txt = txt.Replace("\r\n", "\r\n\r\n");
					// SUPRIME LINEAS EN BLANCO EN EXCESO
					txt = txt.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
					// SUPRIME LINEAS EN BLANCO EN EXCESO
					txt = txt.Replace("\r\n\r\n\r\n", "\r\n\r\n");
					// SUSTITUYE EL SALTO DE LINEA ¨\r\n¨ POR LA SECUENCIA ¨#@#@#@#¨ PARA QUE NO SE PIERDA EN EL PROCESO DE QUITAR SALTOS DE LINEA DUPLICADOS HABITUAL Y QUE LO SALTA AL TRANSFERIR DESDE MEDIO O ENT. SEMANTICA
					txt = txt.Replace("\r\n", "#@#@#@#");

					// Dictionary.Add throws if a key repeats, which can only happen if TextosInter
					// returns two rows with the same IdTexto.
					ret.Add( row.Codigo, txt );
				}
			}

			return ret;

        }

		/// <summary>
		/// Returns one interaction text with the same normalisation as GetTxtsInterByIds, or an
		/// empty string when IdTexto is not found. The steps are repeated in both methods, so a
		/// change to one must be made in the other to keep their output identical.
		/// </summary>
		public static string GetTxtInterById( int id, SQLiteConnection? db = null)
		{
			string nombreBase = "InteraccionesDB.db";

			if (db == null)
			{
				db = GetDB(nombreBase);
			}

			string sql =
							@"SELECT IdTexto AS Codigo, RTRIM(TEXTO) AS Valor FROM TextosInter WHERE IdTexto = " +
							id.ToString() +
							 @"
                            ";

			// FirstOrDefault gives null when no text has this id, which leads to the empty-string
			// return at the end.
			var row = db!.Query<CodigoValor>(sql).FirstOrDefault(); //CUIDADO: PUEDE DEVOLVER NULL

			if (row != null)
			{
				string txt = row.Valor;
                // QUITA COMILLAS
                txt = txt.Replace("\"", "'");
                // SUPRIME RETORNOS DE CARRO EN FORMATO WINDOWS QUE MUEVEN A UNA NUEVA LINEA, PERO NO SUELEN TENER SALTO DE LINEA
                txt = txt.Replace("\r\n", "\r");
                // SUPRIME SALTOS DE LINEA QUE NO VAN ACOPLADOS CON RETORNO DE CARRO (FORMATO LINUX)
                txt = txt.Replace("\n", "\r");
                // REEMPLAZA LOS RETORNOS DE CARRO POR FORMATO WINDOWS QUE FUNCIONA EN WINDOWS
                txt = txt.Replace("\r", "\r\n");
                // DUPLICA LOS SALTOS DE LINEA PARA QUE APAREZCA UNA LINEA EN BLANCO ENTRE LINEAS
                txt = txt.Replace("\r\n", "\r\n\r\n");
                // SUPRIME LINEAS EN BLANCO EN EXCESO
                txt = txt.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
                // SUPRIME LINEAS EN BLANCO EN EXCESO
                txt = txt.Replace("\r\n\r\n\r\n", "\r\n\r\n");
                // SUSTITUYE EL SALTO DE LINEA ¨\r\n¨ POR LA SECUENCIA ¨#@#@#@#¨ PARA QUE NO SE PIERDA EN EL PROCESO DE QUITAR SALTOS DE LINEA DUPLICADOS HABITUAL Y QUE LO SALTA AL TRANSFERIR DESDE MEDIO O ENT. SEMANTICA
                txt = txt.Replace("\r\n", "#@#@#@#");

				return txt ;
			}

			return "";

		}

		/// <summary>
		/// Builds a new Interaccion by assigning each listed property from source. Any property not
		/// listed here gets whatever the Interaccion constructor sets, so a property added to
		/// Interaccion must also be added here to survive cloning.
		/// </summary>
		public static Interaccion  ClonaInteraccion(Interaccion source )
        {
            return new Interaccion()
            {
                CodTipoRegistro1 = source.CodTipoRegistro1 ,
			    CodTipoRegistro2 = source.CodTipoRegistro2,
				DesSemaforo = source.DesSemaforo,
                IdEfecto = source.IdEfecto,
                IdEvidencias = source.IdEvidencias,
                IdImportancia = source.IdImportancia,
                IdMecanismo = source.IdMecanismo,
                IdMedidas= source.IdMedidas,
                IdNaturaleza = source.IdNaturaleza,
                IdPA1 = source.IdPA1,
                IdPA2 = source.IdPA2,
                IdReferencias = source.IdReferencias,
                IdSel1 = source.IdSel1,
                IdSel2 = source.IdSel2,
                IdSemaforo = source.IdSemaforo,
                IdSignificacion = source.IdSignificacion,
                Medidas = source.Medidas,
                Naturaleza = source.Naturaleza,
                PA1 = source.PA1,
                PA2 = source.PA2,
                Sentido = source.Sentido,
                Significacion = source.Significacion,
                Tip1 = source.Tip1,
                Tip2 = source.Tip2,
                TipoRegistro1 = source.TipoRegistro1,
                TipoRegistro2 = source.TipoRegistro2,
                Titulo = source.Titulo,
                TxtSel1 = source.TxtSel1,
                TxtSel2 = source.TxtSel2,
                Textos = source.Textos
            };
        }



        /// <summary>
        /// Relabels side 1 of inter from the range of idSel and returns the same object it was
        /// given, changed in place. Below 50000 it is an active ingredient whose text comes from
        /// PA1 with no lookup. Below 1000000 it is a medicine, and below 2000000 an association.
        /// Below 4000000 it is a medicine whose name is looked up at idSel minus 3000000, so
        /// 3000123 shows the name of 123 while IdSel1 keeps 3000123. Below 8000000 it is an active
        /// ingredient with a looked-up name. At 8000000 or above, side 1 is left as it was.
        /// </summary>
        public static Interaccion ActualizaSeleccion1(Interaccion inter, int idSel)
        { 
            // Each test runs only after the earlier ones failed, so each range starts where the
            // previous one ended. Reordering the branches changes which range an id falls into.
            if (idSel < 50000)
            {
                inter.IdSel1 = idSel;
                inter.TxtSel1 = inter.PA1;
                inter.CodTipoRegistro1 = "PAH";
                inter.TipoRegistro1 = "Principio activo";
            }
            else if (idSel < 1000000)
            {
                inter.IdSel1 = idSel;
                inter.TxtSel1 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro1 = "MUH";
                inter.TipoRegistro1 = "Medicamento uso humano";
            }
            else if (idSel < 2000000)
            {
                inter.IdSel1 = idSel;
                inter.TxtSel1 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro1 = "ASOH";
                inter.TipoRegistro1 = "Asociación";
            }
            else if (idSel < 4000000)
            {
                inter.IdSel1 = idSel;
                inter.TxtSel1 = GetNombreInteractor(idSel - 3000000);
                inter.CodTipoRegistro1 = "MUH";
                inter.TipoRegistro1 = "Medicamento uso humano";
            }
            else if (idSel < 6000000)
            {
                inter.IdSel1 = idSel;
                inter.TxtSel1 = "Sinonimia " + inter.PA1;
                inter.TxtSel1 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro1 = "PAH";
                inter.TipoRegistro1 = "Principio activo";
            }
            else if (idSel < 8000000)
            {
                inter.IdSel1 = idSel;
                inter.TxtSel1 = "Sinonimia " + inter.PA2;
                inter.TxtSel1 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro1 = "PAH";
                inter.TipoRegistro1 = "Principio activo";
            }
                // The caller's object is returned rather than a copy. To keep the original
                // unchanged, clone it first with ClonaInteraccion.
                return inter;
        }

        /// <summary>
        /// Mirror of ActualizaSeleccion1 for side 2, with the same ranges and the same offset of
        /// 3000000 for the medicine range below 4000000.
        /// </summary>
        public static Interaccion ActualizaSeleccion2(Interaccion inter, int idSel)
        {
            // Ids of 8000000 or more leave side 2 untouched. Below 50000, TxtSel2 is taken from
            // PA2 with no database lookup.
            if (idSel < 50000)
            {
                inter.IdSel2 = idSel;
                inter.TxtSel2 = inter.PA2;
                inter.CodTipoRegistro2 = "PAH";
                inter.TipoRegistro2 = "Principio activo";
            }
            else if (idSel < 1000000)
            {
                inter.IdSel2 = idSel;
                inter.TxtSel2 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro2 = "MUH";
                inter.TipoRegistro2 = "Medicamento uso humano";
            }
            else if (idSel < 2000000)
            {
                inter.IdSel2 = idSel;
                inter.TxtSel2 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro2 = "ASOH";
                inter.TipoRegistro2 = "Asociación";
            }
            else if (idSel < 4000000)
            {
                inter.IdSel2 = idSel;
                inter.TxtSel2 = GetNombreInteractor(idSel - 3000000);
                inter.CodTipoRegistro2 = "MUH";
                inter.TipoRegistro2 = "Medicamento uso humano";
            }
            else if (idSel < 6000000)
            {
                inter.IdSel2 = idSel;
                inter.TxtSel2 = "Sinonimia " + inter.PA2;
                inter.TxtSel2 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro2 = "PAH";
                inter.TipoRegistro2 = "Principio activo";
            }
            else if (idSel < 8000000)
            {
                inter.IdSel2 = idSel;
                inter.TxtSel2 = "Sinonimia " + inter.PA2;
                inter.TxtSel2 = GetNombreInteractor(idSel);
                inter.CodTipoRegistro2 = "PAH";
                inter.TipoRegistro2 = "Principio activo";
            }
            return inter;
        }

        // A PARTIR DEL ID DEVUELVE EL TIPO, COD TIPO, ID Y NOMBRE DEL INTERACTOR - SOLO INTERACCIONES PA y MED
        public static void GetDatosRegistroPorIdInter( int id, out string codTipo, out string tipo , out int idSel ,out string txt)
        {
			// Uses the same ranges as ActualizaSeleccion1, but every id of 6000000 or more is treated
			// as an active ingredient. This means the out values are always assigned, as C#
			// requires. Names are always looked up, including for ids below 50000.
			if (id < 50000)
            {
                idSel = id;
                codTipo = "PAH";
                tipo = "Principio activo";
                txt = GetNombreInteractor(id);
            }
            else if (id < 1000000)
            {
                idSel = id;
                codTipo = "MUH";
                tipo = "Medicamento uso humano";
                txt = GetNombreInteractor(id);
            }
            else if (id < 2000000)
            {
                idSel = id;
                codTipo = "ASOH";
                tipo = "Asociación";
                txt = GetNombreInteractor(id);
            }
            else if (id < 4000000)
            {
                idSel = id;
                codTipo = "MUH";
                tipo = "Medicamento uso humano";
                // For example, id 3000045 looks up the name of 45, while idSel keeps 3000045.
                txt = GetNombreInteractor(id - 3000000);
            }
            else if (id < 6000000)
            {
                idSel = id;
                codTipo = "PAH";
                tipo = "Principio activo";
                txt = GetNombreInteractor(id);
            }
            else 
            {
                codTipo = "PAH";
                tipo = "Principio activo";
                idSel = id;
                txt = GetNombreInteractor(id);
            }
		}

        /// <summary>
        /// Looks up Codigo in Interactores and returns Valor trimmed at both ends. SELECT * is
        /// mapped onto CodigoValor by column name, so only the Codigo and Valor columns are used.
        /// </summary>
        public static string GetInteractorName(int id, SQLiteConnection? db = null)
        {
            string nombreBase = "InteraccionesDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            string sql =
                            @"SELECT * FROM Interactores WHERE Codigo = " + id.ToString() +
                            @"
                            ";

            var row = db!.Query<CodigoValor>(sql).FirstOrDefault(); //CUIDADO: PUEDE DEVOLVER NULL
            if (row != null)
            {
                return row.Valor.Trim();
            }
            else
            {
                // Ids not found in Interactores, such as medicine ids, fall back to a lookup in
                // MedicamentosDB.db, which opens its own connection. The result is an empty string
                // when that lookup fails too.
                return GetNombreMedicamento(id);
            }
        }

        /// <summary>
        /// Returns the NombreCompleto of medicine id with trailing spaces removed by RTRIM, or an
        /// empty string when no medicine has that id.
        /// </summary>
        public static string GetNombreMedicamento(int id, SQLiteConnection? db = null)
        {
            string nombreBase = "MedicamentosDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            string sql =
                            @"SELECT Id AS Codigo, RTRIM(NombreCompleto) AS Valor FROM Medicamentos WHERE Id = " + id.ToString() +
                            @"
                            ";

            var row = db!.Query<CodigoValor>(sql).FirstOrDefault(); //CUIDADO: PUEDE DEVOLVER NULL
            if (row != null)
            {
                return row.Valor;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Lists every medicine of laboratory id, ordered by NombreCompleto, then passes the list
        /// through the intolerance step and then the scope step. Each step's result is materialised
        /// with ToList before the next one runs. If no medicine matches, an empty list goes through
        /// both steps and is returned.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByLab(int id, SQLiteConnection? db = null)
        {
            string nombreBase = "MedicamentosDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            string sql =
                            @"SELECT * FROM MEDICAMENTOS WHERE idLaboratorio = " + id.ToString() + 
                            @" ORDER BY NombreCompleto 
                            ";

            List<ResultadoBusquedaBoPlusApp> rows = db!.Query<ResultadoBusquedaBoPlusApp>(sql).ToList();
            if (rows != null)
            {
                rows = RellenaIntoleranciasMed(rows).ToList() ;
                rows = RellenaAmbitoHyNotificado(rows).ToList();
            }
            return rows;
        }

        /// <summary>
        /// Runs in two steps. First the medicine ids with this pharmaceutical form are read from
        /// DatosGeneralesMedDB.db, then those medicines are loaded from MedicamentosDB.db, ordered
        /// by name and enriched as in GetMedsByLab. The db parameter only ever serves the
        /// MedicamentosDB.db query.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByFF(int id, SQLiteConnection? db = null)
        {
            string nombreBase = "MedicamentosDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            // No connection is passed here because the ids come from a different database file, so
            // GetEspeunicsFF gets its own from GetDB.
            List<int> lIds = GetEspeunicsFF(id).ToList() ;

            // When no ids are found, the second query is skipped and an empty list is returned, so
            // no SQL with an empty IN list is built.
            if (lIds.Count > 0 )
            {
                string sql =
                            @"SELECT * FROM MEDICAMENTOS WHERE id in (" + string.Join(",", lIds) + @") ORDER BY NombreCompleto 
                            ";

                List<ResultadoBusquedaBoPlusApp> rows = db!.Query<ResultadoBusquedaBoPlusApp>(sql).ToList();
                if (rows != null)
                {
                    rows = RellenaIntoleranciasMed(rows).ToList();
                    rows = RellenaAmbitoHyNotificado(rows).ToList();
                }
                return rows;
            }
            else
            {
                return new List<ResultadoBusquedaBoPlusApp>();
            }
        }

        /// <summary>
        /// Returns the Id of each DatosGeneralesMed row whose IdFormaFarma equals idFF. The ids are
        /// projected lazily from the rows the query returned.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsFF(int idFF , SQLiteConnection? db = null)
        {
            string nombreBase = "DatosGeneralesMedDB.db";

            if (db == null)
            {
                db = GetDB(nombreBase);
            }

            string sql =
                            @"Select Id as Codigo, '' AS Valor FROM DatosGeneralesMed WHERE IdFormaFarma = " + idFF.ToString();

            var rows = db!.Query<CodigoValor>(sql);
            if ( rows != null )
            {
                return rows.Select( item => item.Codigo );
            }
            return null!;
        }


    }
}
