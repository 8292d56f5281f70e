/*
 * Static query helpers on the shared DBClass that read several local SQLite databases, each opened
 * by file name through GetDB, to build detail records for associations, disease entries and drug
 * interactions. Most methods take an optional connection and open their own database when none is
 * passed. They then build SQL text, map rows with SQLite-net Query<T>, and copy simple rows into
 * richer models with CopyValues. The disease methods walk a parent/child hierarchy table in both
 * directions. The two GetInteracciones overloads turn selected ids, whose numeric range marks the
 * kind of item, into active-ingredient codes, compute interactions and attach their texts.
 */
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using SQLite;

using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {

        /// <summary>
        /// Looks up one association by CODASO. The LEFT JOIN keeps associations that have no
        /// TABLA_ASO_COMERCIALIZADOS row, so they are still returned.
        /// </summary>
        public static FichaASOSimple GetFichaAsoSimple(int id, SQLiteConnection db = null)
        {
            string pDBName = "PActivosDB.db";

            // A caller that already holds a connection can pass it to reuse it; otherwise the
            // association database is opened by name.
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = $@"SELECT ASOCIACIONES.CODASO AS Id,
		                            RTRIM(ASOCIACIONES.CODIGOPA) AS Codigo,
		                            RTRIM(ASOCIACIONES.DESCRIPCION) AS NombreCompleto,
                                    ASOCIACIONES.TIPOPRIN AS TipoPA,
		                            ASOCIACIONES.CODTRE AS CodATC,
                                    TABLA_ASO_COMERCIALIZADOS.CODESTADO AS IdEstadoAuto
                            FROM ASOCIACIONES 
                            LEFT JOIN TABLA_ASO_COMERCIALIZADOS ON TABLA_ASO_COMERCIALIZADOS.CODASO = ASOCIACIONES.CODASO
                            WHERE ASOCIACIONES.CODASO = {id.ToString()}
                        ";
            // FirstOrDefault gives null when no association has this id, so callers must check the
            // result.
            return db.Query<FichaASOSimple>(query).FirstOrDefault();
        }

        /// <summary>
        /// Builds doping info for a single active ingredient. Warnings of type 116 fill
        /// Advertencias, and the epigraph 12 entry becomes the only element of Textos.
        /// </summary>
        public static InfoMedicamento GetDopajeInfo(int id, SQLiteConnection db = null)
        {
            string pDBName = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            InfoMedicamento info = new InfoMedicamento();

            List<MensajesDeTipo> lisMsgs = GetAdvertenciasPA(id, 116, null).ToList(); //DOPAJE
            info.Advertencias = lisMsgs;

            // The epigraph row carries only text ids; GetTextoEpigrafe turns those ids into the
            // text before it is stored on the same object.
            EpigrafeTexto epigrafeText = GetEpigrafePA(id, 12, null); //DOPAJE
            epigrafeText.Texto = GetTextoEpigrafe(12, epigrafeText.IdsTextos);
            info.Textos = new List<EpigrafeTexto> { epigrafeText };

            return info;
        }

        /// <summary>
        /// Doping info for an association. Warnings for all component codes are fetched in one
        /// call, then each component adds its own epigraph text when it is flagged for doping.
        /// </summary>
        public static InfoMedicamento GetDopajeInfoAso(int id, SQLiteConnection db = null)
        {
            string pDBName = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            InfoMedicamento info = new InfoMedicamento();

            // The components come back as code/name pairs. Codigo is the ingredient code used for
            // the lookups below, and Valor is the name used in the heading.
            List<CodigoValor> lisAso = GetListaComponentesASO(id, null).ToList();
            List<MensajesDeTipo> lisMsgs = GetAdvertenciasPAs(lisAso.Select(item => item.Codigo), 116, null).ToList(); //DOPAJE
            info.Advertencias = lisMsgs;
            info.Textos = new List<EpigrafeTexto>();
            foreach(CodigoValor item in lisAso)
            {
                FichaPASimple ficha = GetFichaPASimple(item.Codigo, db);
                // Components with CodDopaje of 0 or less are skipped. Textos can therefore stay
                // empty even when Advertencias has entries.
                if (ficha.CodDopaje > 0)
                {
                    Psicotropo dopaje = GetDopaje(ficha.CodDopaje, db); //Sustancia dopaje

                    EpigrafeTexto epigrafText = GetEpigrafePA(item.Codigo, 12, null);//DOPAJE

                    epigrafText.Texto = GetTextoEpigrafe(12, epigrafText.IdsTextos);
                    // The heading is rebuilt as component name, a period and the substance
                    // description. For example, Valor "A" and DescripcionPsicotropo "B" give "A.
                    // B", so each text shows which component it came from.
                    epigrafText.Epigrafe = item.Valor + ". " + dopaje.DescripcionPsicotropo;
                    info.Textos.Add(epigrafText);
                }
            }
            return info;
        }

        /// <summary>
        /// Gets the datos of a medicine.
        /// </summary>
        /// <param name="id">CN of the med.</param>
        /// <param name="idccaa">The CCAA of the access.</param>
        /// <returns>the medicine.</returns>
        public static FichaMUH GetFichaFM(int id, int idccaa)
        {
            // The basic medicine row is the starting point; when the id is unknown, the method
            // returns null without opening any other database.
            FichaSimpleMUH fichaMuh = GetFichaMUH(id);
            if (fichaMuh != null)
            {
                FichaMUH ficha = new FichaMUH();
                // The result of CopyValues replaces ficha, and the enrichment block runs only when
                // that result is not null.
                ficha = CopyValues(ficha, fichaMuh);
                if (ficha != null)
                {
                    ficha.Pictogramas = GetPictogramas(id);
                    // The three groupings share one AgrupacionesDB connection. The national one
                    // uses region 0, the regional one uses idccaa with the flag set, and the extra
                    // one is stored under idccaa + 100; for example, idccaa 7 reads region 107.
                    SQLiteConnection db = GetDB("AgrupacionesDB.db");
                    ficha.AgrupacionNacional = GetAgrupacion(id, 0, false, db);
                    ficha.AgrupacionCCAA = GetAgrupacion(id, idccaa, true, db);
                    ficha.AgrupacionExtra = GetAgrupacion(id, idccaa + 100, false, db);
                    db = GetDB("DatosFarmaDB.db");
                    ficha.DatosAuto = GetDatosAutonomicos(id, idccaa, db);
                    ficha.DatosNac = GetDatosNacionales(id, db);
                    // National and regional data are merged into DatosF. The type checks below run
                    // in order, so when both "FM" and "PO" codes are present the record ends up as
                    // "PO". When neither code is present, CodTipoRegistro keeps the value that
                    // came from the copy.
                    ficha.DatosF = ficha.DatosNac.Union(ficha.DatosAuto).Distinct().ToList();
                    if (ficha.DatosF.FindIndex(dato => dato.CodigoDato == "FM") >= 0)
                        ficha.CodTipoRegistro = "FM";
                    if (ficha.DatosF.FindIndex(dato => dato.CodigoDato == "PO") >= 0)
                        ficha.CodTipoRegistro = "PO";

                    // The general data row is copied onto the ficha after the data block, and
                    // FormaFarma is looked up from IdFormaFarma only after this copy.
                    FichaSimpleMUH fichaDatosGenerales = GetDatosGeneralesMed(id);
                    ficha = CopyValues(ficha, fichaDatosGenerales);
                    ficha.FormaFarma = GetFormaFarma(ficha.IdFormaFarma);
                    db = GetDB("TablasAuxDB.db");
                    ficha.Apartados = GetApartados(id);
                    ficha.MensajesEmergentes = GetEmergentes(id);
                }
                return ficha;
            }
            return null;
        }

        /// <summary>
        /// Builds the full disease record from the simple row, its synonyms and both hierarchy
        /// levels. Apartados is set to an empty list rather than loaded.
        /// </summary>
        public static FichaPAT GetFichaPat(int id, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }

            FichaPATSimple fichaSim = GetFichaPATSimple(id, db);
            if (fichaSim != null)
            {
                // The null check is needed because GetFichaPATSimple returns a null Descripcion
                // unchanged.
                if (fichaSim.Descripcion != null)
                {
                    fichaSim.Descripcion = fichaSim.Descripcion.Replace("\r\n", "#@#@#@#");
                }
                FichaPAT ficha = new FichaPAT();
                ficha = CopyValues(ficha, fichaSim);
                if (ficha != null)
                {                    
                    ficha.Apartados = new List<Apartado>();                    
                    ficha.Sinonimias = GetSinonimiasPAT(id, db);
                    // NivelSuperior and NivelInferior are null, not empty, when the disease has no
                    // parents or children, because both helpers turn empty results into null.
                    ficha.DatosJerarquia = new JerarquiaInfo { NivelSuperior = GetNivelSuperiorPAT(id, db), NivelInferior = GetNivelInferiorPAT(id, db) };
                }
                return ficha;
            }
            return null;
        }

        public static FichaPATSimple GetFichaPATSimple(int id, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            // The constant 'H' and 'PATH' columns fill TipoPat and CodTipoRegistro with the same
            // values for every row. The LEFT JOIN keeps diseases that have no specialty row.
            string query = $@"SELECT Enfermedades.IdEnfermedad AS Id,
                            RTRIM(Enfermedades.Enfermedad) AS NombreCompleto,
                            RTRIM(Enfermedades.Descripcion) As Descripcion,
                            RTRIM(Enfermedades.Especialidad) AS CodEspecialidadMedica,
                            RTRIM(ESPEMED.ENFERMEDAD) AS EspecialidadMedica,
                            'H' AS TipoPat,
                            'PATH' AS [CodTipoRegistro]
                            FROM Enfermedades
                            LEFT JOIN ESPEMED ON ESPEMED.ESPECIALID = Enfermedades.Especialidad
                            WHERE Enfermedades.IdEnfermedad = {id.ToString()}
                        ";
            FichaPATSimple ficha = db.Query<FichaPATSimple>(query).FirstOrDefault();
            // A missing row or a null description is returned as is, so the text processing below
            // only runs on a real string.
            if (ficha == null || ficha.Descripcion == null)
                return ficha;

            // Double quotes in the description are turned into single quotes before the line
            // breaks are processed.
            ficha.Descripcion = ficha.Descripcion.Replace("\"", "'");
            //1.-En los casos donde aparezca un enter o múltiples enter, el resultado es +-/r/n, vamos a dejar sólo un enter
            ficha.Descripcion = ficha.Descripcion.Replace("\r\n", "\r");
            ficha.Descripcion = ficha.Descripcion.Replace("\n", "\r");
            ficha.Descripcion = ficha.Descripcion.Replace("\r", "\r\n");
            //2.-Buscamos los párrafos y dejamos sólo un enter entre ellos
            ficha.Descripcion = ficha.Descripcion.Replace("\r\n", "\r\n\r\n");
            ficha.Descripcion = ficha.Descripcion.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
            ficha.Descripcion = ficha.Descripcion.Replace("\r\n\r\n\r\n", "\r\n\r\n");

            // Each remaining CRLF is replaced by the "#@#@#@#" marker, so the returned description
            // holds no raw line breaks.
            ficha.Descripcion = ficha.Descripcion.Replace("\r\n", "#@#@#@#");

            return ficha;
        }

        /// <summary>
        /// Parents are the hierarchy rows where this id is the Descendiente, joined to their names.
        /// The id itself is excluded so that a self-link in the hierarchy is not listed as its own
        /// parent.
        /// </summary>
        public static IEnumerable<Patologia> GetNivelSuperiorPAT(int id, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = $@"SELECT Enfermedades.IdEnfermedad AS Id,
                            RTRIM (Enfermedades.Enfermedad) AS Enfermedad
                            FROM Enfermedades
                            INNER JOIN JerarquiaPato ON Enfermedades.IdEnfermedad = JerarquiaPato.Ascendiente
                            WHERE JerarquiaPato.Descendiente = {id.ToString()}
                            AND Enfermedades.IdEnfermedad <> {id.ToString()}
                        ";
            IEnumerable<Patologia> ienu = db.Query<Patologia>(query);
            // ToList is used only to count the rows. An empty result is returned as null, and
            // GetFichaPat stores that null in the hierarchy info.
            if (ienu != null && ienu.ToList<Patologia>().Count==0)
                ienu = null;
            return ienu;
        }
        /// <summary>
        /// Expands a set of ids to their direct parents in one query. For example, ids [3, 5]
        /// become "in (3,5)". GROUP BY returns each parent once, and the constant empty Valor
        /// column is there only to fit the CodigoValor shape. Unlike GetNivelSuperiorPAT, the input
        /// ids themselves are not excluded.
        /// </summary>
        public static IEnumerable<int> GetIdsSuperiorPAT(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = $@"SELECT JerarquiaPato.Ascendiente AS Codigo,
                            '' AS Valor
                            FROM JerarquiaPato 
                            WHERE JerarquiaPato.Descendiente in ({string.Join(",",ids)})
                            GROUP BY JerarquiaPato.Ascendiente
                        ";
            IEnumerable<CodigoValor> ienu = db.Query<CodigoValor>(query);
            // When the query result is not null, only the codes are returned, as a lazy projection
            // over the rows already read.
            if (ienu != null)
                return ienu.Select(item => item.Codigo);
            return new List<int>();
        }
        /// <summary>
        /// This is the mirror of GetIdsSuperiorPAT. It matches on Ascendiente and returns each
        /// direct child code once.
        /// </summary>
        public static IEnumerable<int> GetIdsInferiorPAT(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = $@"SELECT JerarquiaPato.Descendiente AS Codigo,
                            '' AS Valor
                            FROM JerarquiaPato 
                            WHERE JerarquiaPato.Ascendiente in ({string.Join(",", ids)})
                            GROUP BY JerarquiaPato.Descendiente
                        ";
            IEnumerable<CodigoValor> ienu = db.Query<CodigoValor>(query);
            if (ienu != null)
                return ienu.Select(item => item.Codigo);
            return new List<int>();
        }
        /// <summary>
        /// Children are the rows where this id is the Ascendiente. As with the parent query, the id
        /// itself is excluded, and an empty result becomes null.
        /// </summary>
        public static IEnumerable<Patologia> GetNivelInferiorPAT(int id, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = $@"SELECT Enfermedades.IdEnfermedad AS Id,
                            RTRIM (Enfermedades.Enfermedad) AS Enfermedad
                            FROM Enfermedades
                            INNER JOIN JerarquiaPato ON Enfermedades.IdEnfermedad = JerarquiaPato.Descendiente
                            WHERE JerarquiaPato.Ascendiente ={id.ToString()}
                            AND Enfermedades.IdEnfermedad <> {id.ToString()}
                        ";
            IEnumerable<Patologia> ienu= db.Query<Patologia>(query);
            if (ienu != null && ienu.ToList<Patologia>().Count == 0)
                ienu = null;
            return ienu;
        }

        /// <summary>
        /// Returns only the synonym texts of one disease. The code column is selected only to fill
        /// the CodigoValor shape.
        /// </summary>
        public static IEnumerable<string> GetSinonimiasPAT(int id, SQLiteConnection db = null)
        {
            string pDBName = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = $@"SELECT SINOLO.CODIGOEN as Codigo, RTRIM(SINOLO.DESCRIPCIO) AS Valor
                            FROM SINOLO
                            WHERE SINOLO.CODIGOEN = {id.ToString()}
                            ORDER BY 1
                        ";
            return db.Query<CodigoValor>(query).Select(item => item.Valor);
        }

        /// <summary>
        /// Disease documents are read through the shared GetDocumentosMed, using the MULTIMEDIA and
        /// MULTPATO tables keyed by CODIGOEN and filtered by idTipo.
        /// </summary>
        public static IEnumerable<DocumentosDeTipo> GetDocumentosPAT(int id, int idTipo, SQLiteConnection db = null)
        {
            string pDBName = "MultimediaDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            List<Documento> lisDocs = new List<Documento>();
            // los elementos en multimedia ordenados por tipo
            List<Documento> lisMult = GetDocumentosMed(id.ToString(), "MULTIMEDIA", "MULTPATO", "CODIGOEN", false, idTipo, db).ToList();
            lisDocs.AddRange(lisMult);
            if (lisDocs.Count > 0)
            {
                // Documents with the same IdDocumento are collapsed to their first occurrence
                // before OrganizaDocumentos builds the result. When there are no documents, an
                // empty list is returned instead of null.
                lisDocs = lisDocs.GroupBy(x => x.IdDocumento)
                             .Select(x => x.First()).ToList();
                return OrganizaDocumentos(lisDocs).ToList();
            }
            return new List<DocumentosDeTipo>();
        }

        /// <summary>
        /// Fetches the documents of type 60 and returns only the first group, or null when there
        /// are none.
        /// </summary>
        public static DocumentosDeTipo GetVideosPAT(int id)
        {
            List<DocumentosDeTipo> lisDocs = GetDocumentosPAT(id, 60).ToList();
            // los elementos en multimedia ordenados por tipo

            if (lisDocs != null && lisDocs.Count > 0)
                return lisDocs[0];
            return null;
        }

        /// <summary>
        /// Lists every interactor ordered by Valor. For an id in the MUH range that has a medicine
        /// record, the stored row for that code is left out and added back through UNION with the
        /// medicine's current name.
        /// </summary>
        public static IEnumerable<CodigoValor> GetInteractores(int id, SQLiteConnection db = null)
        {
            string pDBName = "InteraccionesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            string query = @"SELECT Codigo, Valor
                            FROM Interactores
                        ";
            List<object> args = new List<object>();
            if (id > 0 && id > 50000 && id < 1000000) // es un MUH
            {
                FichaSimpleMUH ficha = GetFichaMUH(id);
                if (ficha != null)
                {
                    // For example, id 600000 adds "WHERE Codigo <> 600000 UNION SELECT 600000 AS
                    // Codigo, ? AS Valor". ORDER BY then applies to the combined result.
                    query += " WHERE Codigo <> " + id.ToString();
                    query += " UNION SELECT " + id.ToString() + " AS Codigo, ? AS Valor ";
                    // The name is passed as a parameter that matches the single "?". When no
                    // medicine record is found, no placeholder is added and the argument array
                    // stays empty.
                    args.Add(ficha.NombreCompleto);
                }
            }
            query += @"            ORDER BY Valor ";
            return db.Query<CodigoValor>(query, args.ToArray());
        }

        /// <summary>
        /// Interactions for one selected id. The id range picks the source: below 50000 is PA,
        /// below 1000000 is MUH, below 2000000 is ASO after subtracting 1000000, below 4000000 is
        /// INN after subtracting 3000000, below 6000000 is SINO after subtracting 5000000, and
        /// anything higher goes to the last branch.
        /// </summary>
        public static IEnumerable<Interaccion> GetInteracciones(int idSel, SQLiteConnection db = null)
        {
            string pDBName = "InteraccionesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }

            List<Interaccion> lisInter = new List<Interaccion>();
            IEnumerable<InteraccionSimple> lisIMSimple;
            if (idSel < 50000) //PA
                lisIMSimple = CalculaInteraccionesPA(idSel, db);
            else if (idSel < 1000000) // MUH
            {
                List<CodigoValor> lisComp = GetListaComponentes(idSel).ToList();
                string nom = GetNombreInteractor(idSel); 
                lisIMSimple = CalculaInteraccionesMedAso(idSel, nom, "MUH", lisComp.Select(item => item.Codigo).ToList(), db);
            }
            else if (idSel < 2000000) // ASO
            {
                List<CodigoValor> lisComp = GetListaComponentesASO(idSel - 1000000).ToList();
                string nom = GetNombreInteractor(idSel);
                lisIMSimple = CalculaInteraccionesMedAso(idSel, nom, "ASOH", lisComp.Select(item => item.Codigo).ToList(), db);
            }
            else if (idSel < 4000000) // INN 
            {
                List<CodigoValor> lisComp = GetListaComponentes(idSel - 3000000).ToList();
                string nom = GetNombreInteractor(idSel - 3000000);
                // INN ids look up components and the name with the offset removed, but the full
                // idSel is passed on with type "MUH". The MUH branch passes idSel to
                // GetNombreInteractor unchanged.
                lisIMSimple = CalculaInteraccionesMedAso(idSel, nom, "MUH", lisComp.Select(item => item.Codigo).ToList(), db);
            }
            else if (idSel < 6000000) // SINO
                lisIMSimple = CalculaInteraccionesPA(GetPACodigoFromSinoCodigo(idSel - 5000000), null);
            else
            {
                // Removes 7000000 and then drops the last digit. For example, 7001235 gives 1235,
                // the last digit is 5, and the result is 123.
                int idPa = idSel - 7000000;
                int sino = idPa % 10;
                idPa -= sino;
                idPa /= 10;
                lisIMSimple = CalculaInteraccionesPA(idPa, null);
            }
            // recuperar el id's de los textos para recuperarlos una sola vez despues
            List<int> ids = new List<int>();
            // Each positive text id from the five fields is collected once, so all texts can be
            // read in a single GetTxtsInterByIds call.
            foreach (InteraccionSimple item in lisIMSimple)
            {
                Interaccion intArt = new Interaccion();
                CopyValues(intArt, item);
                lisInter.Add(intArt);

                // Each text id is added once.
                if (intArt.IdEfecto > 0 && ids.IndexOf(intArt.IdEfecto) < 0)
                    ids.Add(intArt.IdEfecto);
                if (intArt.IdImportancia > 0 && ids.IndexOf(intArt.IdImportancia) < 0)
                    ids.Add(intArt.IdImportancia);
                if (intArt.IdMecanismo > 0 && ids.IndexOf(intArt.IdMecanismo) < 0)
                    ids.Add(intArt.IdMecanismo);
                if (intArt.IdEvidencias > 0 && ids.IndexOf(intArt.IdEvidencias) < 0)
                    ids.Add(intArt.IdEvidencias);
                if (intArt.IdReferencias > 0 && ids.IndexOf(intArt.IdReferencias) < 0)
                    ids.Add(intArt.IdReferencias);
            }
            // recuperamos los textos
            ids.Sort();
            Dictionary<int, string> diTxts = GetTxtsInterByIds(ids);
            // los ponemos en las interacciones
            foreach (Interaccion inter in lisInter)
            {
                inter.Textos = new TextosInteraccion();

                if (inter.IdEfecto > 0)
                    inter.Textos.Efecto = diTxts[inter.IdEfecto];
                if (inter.IdEvidencias > 0)
                    inter.Textos.Evidencias = diTxts[inter.IdEvidencias];
                if (inter.IdImportancia > 0)
                    inter.Textos.Importancia = diTxts[inter.IdImportancia];
                if (inter.IdMecanismo > 0)
                    inter.Textos.Mecanismo = diTxts[inter.IdMecanismo];
                if (inter.IdReferencias > 0)
                    inter.Textos.Referencias = diTxts[inter.IdReferencias];
            }
            return lisInter;
        }

        /// <summary>
        /// Takes a comma-separated list of selected ids. An empty string returns an empty list, and
        /// a single id is handed to the int overload. Each part goes through Convert.ToInt32, so an
        /// empty or non-numeric part such as in "1,,2" throws a FormatException.
        /// </summary>
        public static IEnumerable<Interaccion> GetInteracciones(string idsSel, SQLiteConnection db = null)
        {
            string pDBName = "InteraccionesDB.db";
            if (db == null)
            {
                db = GetDB(pDBName);
            }
            List<int> lisIds = null;
            if(idsSel!="")
                lisIds = idsSel.Split(',').Select(n => Convert.ToInt32(n)).ToList();

            if (lisIds == null)
                return new List<Interaccion>();

            if (lisIds.Count==1)
                return GetInteracciones(lisIds[0]);

            // recoger todos los principios activos a consultar
            List<int> lisPACons = new List<int>();
            // lisPACons keeps each ingredient code once, in the order first seen. diPAIdSel maps
            // each code to every selected id that contributed it. For example, selecting PA 10 and
            // a MUH 60000 with components 10 and 20 gives [10, 20] and {10: [10, 60000], 20:
            // [60000]}.
            Dictionary<int, List<int>> diPAIdSel = new Dictionary<int, List<int>>();
            // los pa y los sinó se ponen directamente
            foreach (int id in lisIds)
            {
                if (id < 50000) //PA
                {
                    if (lisPACons.IndexOf(id) >= 0)
                        diPAIdSel[id].Add(id);
                    else
                    {
                        lisPACons.Add(id);
                        diPAIdSel.Add(id, new List<int>() { id });
                    }
                }
                else if (id < 1000000) // MUH
                {
                    List<CodigoValor> lisComp = GetListaComponentes(id).ToList();
                    foreach (CodigoValor item in lisComp)
                    {
                        int idPasel = item.Codigo;
                        if (lisPACons.IndexOf(idPasel) >= 0)
                            diPAIdSel[idPasel].Add(id);
                        else
                        {
                            lisPACons.Add(idPasel);
                            diPAIdSel.Add(idPasel, new List<int>() { id });
                        }
                    }
                }
                else if (id < 2000000) // ASO
                {
                    List<CodigoValor> lisComp = GetListaComponentesASO(id - 1000000).ToList();
                    foreach (CodigoValor item in lisComp)
                    {
                        int idPasel = item.Codigo;
                        if (lisPACons.IndexOf(idPasel) >= 0)
                            diPAIdSel[idPasel].Add(id);
                        else
                        {
                            lisPACons.Add(idPasel);
                            diPAIdSel.Add(idPasel, new List<int>() { id });
                        }
                    }
                }
                else if (id < 4000000) // INN 
                {
                    List<CodigoValor> lisComp = GetListaComponentes(id - 3000000).ToList();
                    foreach (CodigoValor item in lisComp)
                    {
                        int idPasel = item.Codigo;
                        if (lisPACons.IndexOf(idPasel) >= 0)
                            diPAIdSel[idPasel].Add(id);
                        else
                        {
                            lisPACons.Add(idPasel);
                            diPAIdSel.Add(idPasel, new List<int>() { id });
                        }
                    }
                }
                else if (id < 6000000) // SINO
                {
                    int idPasel = id - 5000000;
                    idPasel = GetPACodigoFromSinoCodigo(idPasel);
                    if (lisPACons.IndexOf(idPasel) >= 0)
                        diPAIdSel[idPasel].Add(id);
                    else
                    {
                        lisPACons.Add(idPasel);
                        diPAIdSel.Add(idPasel, new List<int>() { id });
                    }
                }
                else if (id < 8000000)
                {
                    int idPasel = id - 7000000;
                    int sino = idPasel % 10;
                    idPasel -= sino;
                    idPasel /= 10;
                    if (lisPACons.IndexOf(idPasel) >= 0)
                        diPAIdSel[idPasel].Add(id);
                    else
                    {
                        lisPACons.Add(idPasel);
                        diPAIdSel.Add(idPasel, new List<int>() { id });
                    }
                }
            }

            // Interactions are computed once over the whole set of codes, then each result is
            // spread over the selections behind its two codes.
            IEnumerable<InteraccionSimple> lisIMSimple = CalculaInteracciones(lisPACons, db).ToList();
            List<Interaccion> lisInter = new List<Interaccion>();
            foreach (InteraccionSimple item in lisIMSimple)
            {
                Interaccion intArt = new Interaccion();
                CopyValues(intArt, item);
                intArt.Textos = new TextosInteraccion();

                // Here each text is read with its own query per interaction, not through the batch
                // lookup used by the int overload.
                if (intArt.IdEfecto > 0)
                    intArt.Textos.Efecto = GetTxtInterById(intArt.IdEfecto, db);
                if (intArt.IdEvidencias > 0)
                    intArt.Textos.Evidencias = GetTxtInterById(intArt.IdEvidencias, db);
                if (intArt.IdImportancia > 0)
                    intArt.Textos.Importancia = GetTxtInterById(intArt.IdImportancia, db);
                if (intArt.IdMecanismo > 0) 
                    intArt.Textos.Mecanismo = GetTxtInterById(intArt.IdMecanismo, db);
                if (intArt.IdReferencias > 0)
                    intArt.Textos.Referencias = GetTxtInterById(intArt.IdReferencias, db);

                // se ponen los idspa con los idssel de cada uno que se ha consultado
                Dictionary<int, List<int>> diIdPasel1 = diPAIdSel;
                Dictionary<int, List<int>> diIdPasel2 = diPAIdSel;
                // For every pair made of one selection behind IdPA1 and one behind IdPA2, a clone
                // with those selections is added. With the map above, a 10–20 interaction yields
                // two rows: (10, 60000) and (60000, 60000). Both codes must be keys in diPAIdSel,
                // or the indexer throws.
                for (int i = 0; i < diIdPasel1[intArt.IdPA1].Count; i++)
                    for (int j = 0; j < diIdPasel2[intArt.IdPA2].Count; j++)
                    {
                        Interaccion arti = ClonaInteraccion(intArt);
                        arti = ActualizaSeleccion1(arti, diIdPasel1[intArt.IdPA1][i]);
                        arti = ActualizaSeleccion2(arti, diIdPasel2[intArt.IdPA2][j]);
                        lisInter.Add(arti);
                    }
            }
            // para los elementos duplicados se inserta una duplicidad si no son excipientes
            foreach (int idPA in lisPACons)
            {
                if (diPAIdSel[idPA].Count > 1)
                {
                    for (int i = 0; i < diPAIdSel[idPA].Count; i++)
                        for (int j = i + 1; j < diPAIdSel[idPA].Count; j++)
                        {
                            FichaPASimple fichaPa = GetFichaPASimple(idPA,null);
                            // No duplicity row is added unless the ingredient's Excipiente field
                            // is exactly "No".
                            if (fichaPa.Excipiente == "No")
                            {
                                Interaccion arti = new Interaccion();
                                string codTip; string tip; int id;string txt;
                                // Fills the type code, type text, id and display text for one
                                // selection. The out variables are then reused for the second
                                // side.
                                GetDatosRegistroPorIdInter(diPAIdSel[idPA][i], out codTip,out tip, out id,out txt);
                                arti.CodTipoRegistro1 = codTip;
                                arti.TipoRegistro1 = tip;
                                arti.IdSel1 = id;
                                arti.TxtSel1 = txt;

                                GetDatosRegistroPorIdInter(diPAIdSel[idPA][j], out codTip, out tip, out id, out txt);
                                arti.CodTipoRegistro2 = codTip;
                                arti.TipoRegistro2 = tip;
                                arti.IdSel2 = id;
                                arti.TxtSel2 = txt;

                                arti.DesSemaforo = "Duplicidad";
                                arti.IdPA1 = idPA;
                                arti.IdPA2 = idPA;

                                // Duplicity rows are marked with semaphore 9 and Sentido 2, and
                                // both sides point to the same code and name.
                                arti.IdSemaforo = 9;
                                arti.PA1 = fichaPa.NombreCompleto;
                                arti.PA2 = arti.PA1;
                                arti.Sentido = 2;
                                arti.Tip1 = "E";
                                arti.Tip2 = "E";
                                lisInter.Add(arti);
                            }
                        }
                }
            }
            return lisInter;
        }
    }
}
