/*
 * Reads documents, quality alerts, supply problems, pharmacological activities and lookup codes
 * from several SQLite database files, and maps the rows into model objects. Each method opens the
 * connection for its own database file unless a caller passes one in. Nested calls hand that
 * connection down. GetDocumentosMedicamento collects every entity related to a medicine and
 * queries the documents linked to each through GetDocumentosMed. It then drops repeated documents
 * and groups them by type through OrganizaDocumentos. The GetInfo methods bundle records with
 * their grouped documents and return null when both are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        #region Documentos

        /// <summary>
        /// Builds one document query whose multimedia table, relation table and key column are
        /// chosen by the caller, so the same SELECT serves medicines, forms, groups, components,
        /// messages, alerts, activities and pathologies. clavesstring picks how valorclave enters
        /// the WHERE clause. A tipo above zero narrows the rows to one document type, while 0 or a
        /// negative value keeps every type.
        /// </summary>
        public static IEnumerable<Documento> GetDocumentosMed(string valorclave, string tablamultimedia, string tablarelacion, string campoclave, bool clavesstring, int tipo = 0, SQLiteConnection db = null)
        {
            string dbFile = "MultimediaDB.db";
            // A passed-in connection is used as given; only a null one makes the method open
            // MultimediaDB.db.
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT MULTIMEDIA.CODMULT AS IdDocumento,
                                MULTIMEDIA.CODTIPO AS IdTipo, 
                                RTRIM(TIPODOCU.DESCRIPC) AS Tipo,
                                MULTIMEDIA.TITULO AS Titulo,
                                MULTIMEDIA.FECCREACION AS Fecha,
                                CASE WHEN SUBSTR(UBIC_FISICA,1,8)= 'https://' THEN UBIC_FISICA ELSE @basehref || REPLACE(UBIC_FISICA, '\','/') END AS URL
                                FROM " + tablamultimedia + @" AS MULTIMEDIA 
                                INNER JOIN " + tablarelacion + @" AS ESPEMULT ON MULTIMEDIA.CODMULT = ESPEMULT.CODMULT
                                INNER JOIN TIPODOCU ON MULTIMEDIA.CODTIPO = TIPODOCU.CODTIPO
                                ";
            // Stays empty unless the key is bound as a parameter, so Query receives exactly as
            // many arguments as there are placeholders.
            object[] args = new object[0];
            if (clavesstring)
            {
                // String keys such as group codes are bound through the "?" placeholder rather
                // than written into the text.
                qry += " WHERE ESPEMULT." + campoclave + " = ? ";
                args = new object[] { valorclave };
            }
            else
            {
                // Numeric keys are written straight into the SQL text, so no argument is bound for
                // this branch.
                qry += " WHERE ESPEMULT." + campoclave + " = " + valorclave.ToString() + " ";
            }
            if (tipo > 0)
            {
                qry += " AND MULTIMEDIA.CODTIPO = " + tipo.ToString() + " ";
            }
            // Groups come out in the ORDEN of their type. Within a type, the newest documents come
            // first and equal dates fall back to title order. OrganizaDocumentos keeps this order.
            qry += " ORDER BY TIPODOCU.ORDEN, MULTIMEDIA.FECCREACION DESC, MULTIMEDIA.TITULO ";

            // The base reference is pasted in as a quoted SQL literal by text replacement; it is
            // not a bound parameter.
            qry = qry.Replace("@basehref", "'" + basehref + "'");

            IEnumerable<Documento> docs = new List<Documento>();
            // If the query throws, the exception is swallowed and an empty list is returned.
            try
            {
                // With the string-key branch, args carries the single key value; otherwise it is
                // an empty array.
                docs = db.Query<Documento>(qry, args);
            }
            catch (Exception) { }
            return docs;
        }

        /// <summary>
        /// Uses the same column shape as GetDocumentosMed, but reads only from MULTIMEDIA without
        /// any relation table. It returns null when no row has that CODMULT.
        /// </summary>
        public static Documento GetDocumentoById(int id, SQLiteConnection db = null)
        {
            string dbFile = "MultimediaDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT MULTIMEDIA.CODMULT AS IdDocumento,
                                MULTIMEDIA.CODTIPO AS IdTipo, 
                                RTRIM(TIPODOCU.DESCRIPC) AS Tipo,
                                MULTIMEDIA.TITULO AS Titulo,
                                MULTIMEDIA.FECCREACION AS Fecha,
                                CASE WHEN SUBSTR(UBIC_FISICA,1,8)= 'https://' THEN UBIC_FISICA ELSE @basehref || REPLACE(UBIC_FISICA, '\','/') END AS URL
                                FROM MULTIMEDIA
                                INNER JOIN TIPODOCU ON MULTIMEDIA.CODTIPO = TIPODOCU.CODTIPO
                                WHERE MULTIMEDIA.CODMULT = " + id.ToString() + @"
                                ";
            qry = qry.Replace("@basehref", "'" + basehref + "'");
            return db.Query<Documento>(qry).FirstOrDefault();
        }

        /// <summary>
        /// Se asegura de poner todos los documentos agrupados por tipos y verifica que no se repiten tipos.
        /// </summary>
        /// <param name="docs">Documentos con sus tipos</param>
        public static IEnumerable<DocumentosDeTipo> OrganizaDocumentos(IEnumerable<Documento> docs)
        {
            // A null or empty input yields an empty list, never null.
            List<DocumentosDeTipo> info = new List<DocumentosDeTipo>();
            if (docs != null)
            {
                int n = docs.ToList().Count;
                if (n > 0)
                {
                    //Recorremos los documentos y los añadimos al adecuado
                    for (int i = 0; i < n; i++)
                    {
                        // A linear search of the groups built so far; it returns null when this
                        // type has no group yet.
                        DocumentosDeTipo dt = info.Find(item => item.IdTipo == docs.ToList()[i].IdTipo);
                        if (dt == null)
                        {
                            // A new group takes its IdTipo and its Tipo text from the first
                            // document of that type it meets.
                            dt = new DocumentosDeTipo();
                            dt.Documentos = new List<Documento>();
                            dt.IdTipo = docs.ToList()[i].IdTipo;
                            dt.Tipo = docs.ToList()[i].Tipo;
                            ((List<Documento>)dt.Documentos).Add(docs.ToList()[i]);
                            info.Add(dt);
                        }
                        else
                        {
                            ((List<Documento>)dt.Documentos).Add(docs.ToList()[i]);
                        }
                    }
                }
            }
            return info;
        }
        #endregion

        #region AlertasCalidad
        /// <summary>
        /// Reads the alerts linked through ESPEALERTA to one medicine. NumAlerta is NALERTA alone
        /// when AMPLIALERTA is null or empty, and "NALERTA/AMPLIALERTA" otherwise, so "12" with "B"
        /// becomes "12/B". The LEFT JOIN keeps alerts that have no matching TIPOALERTA row, leaving
        /// their Tipo null.
        /// </summary>
        public static IEnumerable<Alerta> GetAlertasMedicamento(int idMed, SQLiteConnection db = null)
        {
            string dbFile = "AlertasCalidadDB.db";
            if (db == null) db = GetDB(dbFile);
            string qry = @"SELECT ALERTASFARMA.IDALERTA AS IdAlerta,
                            CASE WHEN ALERTASFARMA.AMPLIALERTA IS NULL 
                                THEN ALERTASFARMA.NALERTA 
                                ELSE CASE WHEN ALERTASFARMA.AMPLIALERTA = '' 
                                        THEN ALERTASFARMA.NALERTA 
                                        ELSE ALERTASFARMA.NALERTA||'/'||ALERTASFARMA.AMPLIALERTA 
                                    END 
                            END AS NumAlerta,
                            ALERTASFARMA.FECALERTA AS FechaAlerta,
                            ALERTASFARMA.DESALERTA AS Descripcion,
                            ALERTASFARMA.OBSERVACIONES AS Observaciones,
                            ALERTASFARMA.CODTIPO AS IdTipo,
                            TIPOALERTA.DESTIPO AS Tipo,
                            ESPEALERTA.TODOS
                            FROM ALERTASFARMA
                            INNER JOIN ESPEALERTA ON ESPEALERTA.IDALERTA = ALERTASFARMA.IDALERTA
                            LEFT JOIN TIPOALERTA ON TIPOALERTA.CODTIPO = ALERTASFARMA.CODTIPO
                            WHERE ESPEUNIC =  " + idMed.ToString() + @" ";

            // sqlite-net's Query returns a materialised list, so the values set in the loop below
            // stay on the returned objects.
            IEnumerable<Alerta> alts = db.Query<Alerta>(qry);
            if (alts != null)
            {
                foreach (Alerta a in alts)
                {
                    // Every alert costs two more queries on the same connection: one for its
                    // affected lots and one for its documents.
                    a.LotesAfectados = GetLotesAfectados(idMed, a.IdAlerta, db).ToList();
                    //Hay que comprobar los documentos
                    a.InfoAdicional = GetDocumentosAlerta(a.IdAlerta, db);
                }
            }

            return alts;
        }
        #endregion

        #region Suministros
        /// <summary>
        /// Estado turns ACTIVO 'S' into "ACTIVO" and any other value into "INACTIVO". Ordering by
        /// ACTIVO DESC puts 'S' rows ahead of lower-sorting values such as 'N', then the newest
        /// start date first.
        /// </summary>
        public static IEnumerable<ProblemaSuministro> GetProblemasSMedicamento(int idMed, SQLiteConnection db = null)
        {
            string dbFile = "ProblemasSuministroDB.db";
            if (db == null) db = GetDB(dbFile);
            string qry = @"SELECT Id, CASE WHEN ACTIVO='S' THEN 'ACTIVO' ELSE 'INACTIVO' END AS Estado 
                        , FECHA_INI AS FechaInicio
                        , FECHA_FIN AS FechaFin
                        , OBSERVAC AS Observaciones
                        FROM ProblemasSuministro
                        WHERE ESPEUNIC =  " + idMed.ToString() + @"
                        ORDER BY ACTIVO DESC,FECHA_INI DESC
                        ";

            // The loop changes these objects in place, and those changes are what the caller
            // receives.
            IEnumerable<ProblemaSuministro> probs = db.Query<ProblemaSuministro>(qry);

            foreach (ProblemaSuministro ps in probs)
            {
                // Runs one extra query per problem to read the two dates as raw strings through
                // FechasProblemaSuministro, and then converts them here.
                qry = @"Select Id
                        , FECHA_INI AS FechaInicio
                        , FECHA_FIN AS FechaFin
                        FROM ProblemasSuministro
                        WHERE Id = " + ps.Id.ToString();
                //Como la fecha aparece como STRING aquí la montamos en un objeto de tipo fechas y a partir de eso, ya que tenemos el objeto, formamos el objeto de datos final con los valores verdaderos
                FechasProblemaSuministro fs = db.Query<FechasProblemaSuministro>(qry).FirstOrDefault();
                // Null or empty date strings leave FechaInicio as the first query mapped it.
                if (fs.FechaInicio != null && fs.FechaInicio != "")
                {
                    DateTime fechaIni;
                    // When parsing fails, TryParse outputs DateTime.MinValue, and that value is
                    // still assigned.
                    DateTime.TryParse(fs.FechaInicio, out fechaIni);
                    ps.FechaInicio = fechaIni;
                }
                if (fs.FechaFin != null && fs.FechaFin != "")
                {
                    DateTime fechaFin;
                    DateTime.TryParse(fs.FechaFin, out fechaFin);
                    ps.FechaFin = fechaFin;
                }

                // Double quotes become single quotes. Empty (null) observations stay null.
                ps.Observaciones = ps.Observaciones?.Replace("\"", "'");
                // The three lines below first reduce every line break to a single "\r" and then to a
                // single "\r\n". That is why the order matters: doubling before normalising would
                // turn "\r\n" pairs into four breaks.
                ps.Observaciones = ps.Observaciones?.Replace("\r\n", "\r");
                ps.Observaciones = ps.Observaciones?.Replace("\n", "\r");
                ps.Observaciones = ps.Observaciones?.Replace("\r", "\r\n");
                // Every break is doubled so each line becomes its own paragraph. For example
                // "a\nb" becomes "a\r\n\r\nb", and "a\n\nb" gives four breaks, which the line after it
                // brings back to two.
                ps.Observaciones = ps.Observaciones?.Replace("\r\n", "\r\n\r\n");
                // Collapses each run of four breaks into two. For example, "a\n\nb" becomes two
                // breaks after this step. Three blank-line breaks, "a\n\n\nb", go from six breaks
                // to four here.
                ps.Observaciones = ps.Observaciones?.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
                // Collapses three breaks into two after the previous step. In the six-break
                // example, the four breaks left above become three.
                ps.Observaciones = ps.Observaciones?.Replace("\r\n\r\n\r\n", "\r\n\r\n");
                // Every remaining "\r\n" becomes the "#@#@#@#" marker, so "a\nb" ends as
                // "a#@#@#@##@#@#@#b" with no real line breaks left.
                ps.Observaciones = ps.Observaciones?.Replace("\r\n", "#@#@#@#");
            }

            return probs;
        }
        #endregion

        #region Seleccionar alertas de calidad y errores de medicación y organizar los documentos
        /// <summary>
        /// Puts a medicine's quality alerts together with its grouped alert documents. It returns
        /// null instead of an empty object when both are empty.
        /// </summary>
        public static FichaMUH_Alertas GetInfoAlertasCalidad(int idMed, SQLiteConnection db = null)
        {
            string dbFile = "AlertasCalidadDB.db";
            if (db == null) db = GetDB(dbFile);
            // The connection opened or passed here is handed to both calls below instead of each
            // opening its own.
            FichaMUH_Alertas datos = new FichaMUH_Alertas();

            datos.Alertas = GetAlertasMedicamento(idMed,db);

            //Ahora los videos.
            List<Documento> vf = GetDocumentosMed(idMed.ToString(), "MULTIMEDIAALERT", "ESPEMULTALERT", "ESPEUNIC", false, 0, db).ToList();
            // Groups the alert documents by type in the query's ORDEN order.
            datos.InfoAdicional = OrganizaDocumentos(vf);
            // Null is returned only when both collections are empty; one non-empty side is enough
            // to return the object.
            if (datos.Alertas.ToList().Count > 0 || datos.InfoAdicional.ToList().Count > 0)
            {
                return datos;
            }
            else
                return null;
        }
        #endregion

        #region Seleccionar problemas de suministros y organizar los documentos
        /// <summary>
        /// Same pattern as the alert version: supply problems plus grouped documents, or null when
        /// there are neither.
        /// </summary>
        public static FichaMUH_ProblemasS GetInfoProblemasSuministro(int idMed, SQLiteConnection db = null)
        {
            string dbFile = "ProblemasSuministroDB.db";
            if (db == null) db = GetDB(dbFile);
            FichaMUH_ProblemasS datos = new FichaMUH_ProblemasS();

            // The Observaciones of these problems already carry the "#@#@#@#" break markers.
            datos.Problemas = GetProblemasSMedicamento(idMed, db);

            //Ahora los videos.
            List<Documento> vf = GetDocumentosPS(idMed, db).ToList();
            datos.InfoAdicional = OrganizaDocumentos(vf);
            // Null means neither problems nor documents were found for the medicine.
            if (datos.Problemas.ToList().Count > 0 || datos.InfoAdicional.ToList().Count > 0)
            {
                return datos;
            }
            else
                return null;
        }
        #endregion

        #region Actividades
        /// <summary>
        /// Reads all columns of one activity, or null when the Id is not present.
        /// </summary>
        public static ActividadFarmacologica GetActividad(int id, SQLiteConnection db = null)
        {
            string dbFile = "ActividadesDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT Actividades.*
                        FROM Actividades
                        WHERE Id = " + id.ToString() + @"
                        ";
            return db.Query<ActividadFarmacologica>(qry).FirstOrDefault();
        }
        /// <summary>
        /// Lists the activities joined to one IdPA. An empty tipo returns every type, and a
        /// non-empty tipo is bound as a parameter. Rows are sorted by Tipo, then Descripcion.
        /// </summary>
        public static IEnumerable<ActividadFarmacologica> GetActividadesPA(int id, string tipo = "", SQLiteConnection db = null)
        {
            string dbFile = "ActividadesDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT Actividades.*
                        FROM Actividades
                        INNER JOIN ActividadesPA ON ActividadesPA.IdActividad = Actividades.Id
                        WHERE IdPA = " + id.ToString();

            object[] args = new object[0];
            // A null tipo also passes this check and binds NULL, and "TIPO = NULL" matches no row
            // in SQL.
            if (tipo != "")
            {
                qry += " AND TIPO = ? ";
                args = new object[] { tipo };
            }

            qry += @"   ORDER BY Tipo, Descripcion
                        ";
            return db.Query<ActividadFarmacologica>(qry, args);
        }
        /// <summary>
        /// Same as GetActividadesPA, but for several IdPA values at once. The ids are joined with
        /// commas, so {4, 7} becomes "IN (4,7)".
        /// </summary>
        public static IEnumerable<ActividadFarmacologica> GetActividadesPAs(IEnumerable<int> ids, string tipo = "", SQLiteConnection db = null)
        {
            string dbFile = "ActividadesDB.db";
            if (db == null) db = GetDB(dbFile);
            string qry = @"SELECT Actividades.*
                        FROM Actividades
                        INNER JOIN ActividadesPA ON ActividadesPA.IdActividad = Actividades.Id
                        WHERE IdPA IN (" + string.Join(",", ids) + ")";

            object[] args = new object[0];
            if (tipo != "")
            {
                qry += " AND TIPO = ? ";
                args = new object[] { tipo };
            }

            qry += @"   ORDER BY Tipo, Descripcion
                        ";
            return db.Query<ActividadFarmacologica>(qry, args);
        }
        /// <summary>
        /// Merges the activities of every current component of a medicine. Each GetActividadesPA
        /// call here uses its own default connection.
        /// </summary>
        public static IEnumerable<ActividadFarmacologica> GetActividadesMedicamento(int id)
        {
            //Primero tenemos que obtener todos los componentes actuales.
            List<CodigoValor> compos = GetListaComponentes(id).ToList();

            List<ActividadFarmacologica> acts = new List<ActividadFarmacologica>();
            if (compos != null)
            {
                foreach (CodigoValor cv in compos)
                {
                    List<ActividadFarmacologica> ct = GetActividadesPA(cv.Codigo).ToList();
                    if (ct != null)
                    {
                        // Union removes entries that compare equal under ActividadFarmacologica's
                        // equality and keeps first-seen order.
                        acts = acts.Union(ct).ToList();
                    }
                }
            }
            return acts;
        }
        #endregion
        #region Auxiliares
        /// <summary>
        /// Returns the IdFormaFarma of a medicine, or -1 when the medicine has no row, which
        /// GetDocumentosMedicamento reads as "no form".
        /// </summary>
        public static int GetIdFF(int id, SQLiteConnection db = null)
        {
            string dbFile = "DatosGeneralesMedDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT IdFormaFarma AS Codigo, '' AS Valor
                        FROM DatosGeneralesMed
                        WHERE Id =  " + id.ToString() + @"
                        ";
            // Codigo carries the form id and Valor is filled with a dummy empty string so the row
            // maps onto CodigoValor.
            CodigoValor codvalor = db.Query<CodigoValor>(qry).FirstOrDefault();
            if (codvalor != null)
            {
                return codvalor.Codigo;
            }
            else
                return -1;
        }
        /// <summary>
        /// Returns a medicine's CodATCN5, or an empty string when it is null or the medicine has no
        /// row.
        /// </summary>
        public static string GetCodGT(int id, SQLiteConnection db = null)
        {
            string dbFile = "DatosGeneralesMedDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT Id AS Codigo
                        , CASE WHEN NOT CodATCN5 IS NULL THEN CodATCN5 ELSE 
                            CASE WHEN NOT CodATCN5 IS NULL THEN CodATCN5 ELSE 
                                CASE WHEN NOT CodATCN5 IS NULL THEN CodATCN5 ELSE '' 
                                END 
                            END 
                        END AS Valor
                        FROM DatosGeneralesMed
                        WHERE Id =  " + id.ToString() + @"
                        ";
            CodigoValor codvalor = db.Query<CodigoValor>(qry).FirstOrDefault();
            if (codvalor != null)
            {
                return codvalor.Valor;
            }
            else
                return "";
        }
        /// <summary>
        /// Returns Codigopa for one Codact, using an empty string both for a null column and for a
        /// missing row.
        /// </summary>
        public static string GetCodGTPA(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT Codact AS Codigo
                        , CASE WHEN NOT Codigopa IS NULL THEN Codigopa ELSE '' 
                        END AS Valor
                        FROM PActivos
                        WHERE Codact =  " + id.ToString() + @"
                        ";
            CodigoValor codvalor = db.Query<CodigoValor>(qry).FirstOrDefault();
            if (codvalor != null)
            {
                return codvalor.Valor;
            }
            else
                return "";
        }
        /// <summary>
        /// Returns Codigopa for one Codaso and falls back to Codtre when Codigopa is null. It
        /// returns an empty string when no row exists.
        /// </summary>
        public static string GetCodGTAso(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null) db = GetDB(dbFile);

            string qry = @"SELECT Codaso AS Codigo
                        , CASE WHEN NOT Codigopa IS NULL THEN Codigopa ELSE Codtre 
                        END AS Valor
                        FROM Asociaciones
                        WHERE Codaso =  " + id.ToString() + @"
                        ";
            CodigoValor codvalor = db.Query<CodigoValor>(qry).FirstOrDefault();
            if (codvalor != null)
            {
                return codvalor.Valor;
            }
            else
                return "";
        }
        /// <summary>
        /// Asks for documents of type 60 only. Since every document then shares one type,
        /// OrganizaDocumentos can produce at most one group, and the method returns it. It returns
        /// null when nothing is found, and the ?. covers a null result.
        /// </summary>
        public static DocumentosDeTipo GetVideosMedicamento(int id)
        {
            List<DocumentosDeTipo> dtipo = GetDocumentosMedicamento(id, 60)?.ToList();
            if (dtipo != null && dtipo.Count > 0)
            {
                return dtipo[0];
            }
            return null;
        }
        /// <summary>
        /// Same single-type, first-group pattern applied to GetDocumentosPA.
        /// </summary>
        public static DocumentosDeTipo GetVideosPA(int id)
        {
            List<DocumentosDeTipo> dtipo = GetDocumentosPA(id, 60)?.ToList();
            if (dtipo != null && dtipo.Count > 0)
            {
                return dtipo[0];
            }
            return null;
        }
        /// <summary>
        /// Same single-type, first-group pattern applied to GetDocumentosAso.
        /// </summary>
        public static DocumentosDeTipo GetVideosAso(int id)
        {
            List<DocumentosDeTipo> dtipo = GetDocumentosAso(id, 60)?.ToList();
            if (dtipo != null && dtipo.Count > 0)
            {
                return dtipo[0];
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Gathers the documents linked to a medicine directly and through its form, its five group
        /// levels, components, messages, alerts, activities and indicated pathologies. It keeps one
        /// copy of each document and groups the result by type. idTipo 0 keeps all types. It
        /// returns null when no document is found at all.
        /// </summary>
        public static IEnumerable<DocumentosDeTipo> GetDocumentosMedicamento(int id, int idTipo = 0, SQLiteConnection db = null)
        {
            //Tenemos que obtener todos los id_principios activos del medicamento, los mensajes y advertencias, códigos de forma farmacéutica, información adicional (servicios adicionales)
            List<MensajesConPicto> mens = GetMensajesAdvertenciasMedicamento(id).ToList();
            // This call and the lookups below run before the multimedia connection exists, so each
            // opens its own default connection.
            List<Alerta> alerts = GetAlertasMedicamento(id).ToList();
            List<ActividadFarmacologica> acts = GetActividadesMedicamento(id).ToList();

            //Cogemos el código de Grupo Terapéutico
            List<CodigoValor> compos = GetListaComponentes(id).ToList();
            // The -1 returned for a missing medicine is screened out by the ffcod > 0 test further
            // down.
            int ffcod = GetIdFF(id);
            string gtcod = GetCodGT(id);
            // Each of the five levels is looked up from the same code; a null level adds no
            // documents.
            GrupoATC atc1 = GetGrupoATC(gtcod, 1);
            GrupoATC atc2 = GetGrupoATC(gtcod, 2);
            GrupoATC atc3 = GetGrupoATC(gtcod, 3);
            GrupoATC atc4 = GetGrupoATC(gtcod, 4);
            GrupoATC atc5 = GetGrupoATC(gtcod, 5);

            //Cogemos las patologias a través de los epigrafes
            List<EpigrafeTexto> eptextos = GetEpigrafes(id, (int)enumTipoEpigrafe.Indicaciones).ToList();
            // Stays null when no indication headings are found, and the pathology loop below is
            // then skipped.
            List<Patologia> patologias = null;
            if(eptextos != null)
            {
                // Merges the text ids of all headings so that a text shared by two headings is
                // looked up once.
                List<int> Idtexs = new List<int>();
                foreach(EpigrafeTexto ept in eptextos)
                {
                    Idtexs = Idtexs.Union(ept.IdsTextos).ToList();
                }
                patologias = GetIndicaciones(Idtexs).ToList();
            }

            string dbFile = "MultimediaDB.db";
            if (db == null) db = GetDB(dbFile);
            List<Documento> vf = new List<Documento>();
            List<Documento> list = new List<Documento>();
            //Documentos de las fichas.
            list = GetDocumentosMed(id.ToString(), "MULTIMEDIA", "ESPEMULT", "ESPEUNIC", false, idTipo, db).ToList();
            vf.AddRange(list);
            if (ffcod > 0)
            {
                list = GetDocumentosMed(ffcod.ToString(), "MULTIMEDIA", "MULTFFAR", "FFARCOD", false, idTipo, db).ToList();
                vf.AddRange(list);
            }
            if (atc1 != null)
            {
                // Group codes are strings, so they go through the parameter-bound branch of
                // GetDocumentosMed.
                list = GetDocumentosMed(atc1.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList();
                vf.AddRange(list);
            }
            if (atc2 != null)
            {
                list = GetDocumentosMed(atc2.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList();
                vf.AddRange(list);
            }
            if (atc3 != null)
            {
                list = GetDocumentosMed(atc3.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList();
                vf.AddRange(list);
            }
            if (atc4 != null)
            {
                list = GetDocumentosMed(atc4.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList();
                vf.AddRange(list);
            }
            if (atc5 != null)
            {
                list = GetDocumentosMed(atc5.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList();
                vf.AddRange(list);
            }
            if (compos != null)
            {
                foreach (CodigoValor cv in compos)
                {
                    // Queries once per component, so a medicine with three components adds three
                    // queries.
                    list = GetDocumentosMed(cv.Codigo.ToString(), "MULTIMEDIA", "PRINMULT", "CODACT", false, idTipo, db).ToList();
                    vf.AddRange(list);
                }
            }
            if (mens != null)
            {
                foreach (MensajesConPicto mcp in mens)
                {
                    list = GetDocumentosMed(mcp.IdMensaje.ToString(), "MULTIMEDIA", "MULTMENSADVER", "CODMENS", false, idTipo, db).ToList();
                    vf.AddRange(list);
                }
            }
            if (alerts != null)
            {
                foreach (Alerta a in alerts)
                {
                    list = GetDocumentosMed(a.IdAlerta.ToString(), "MULTIMEDIA", "MULTALERT", "IDALERTA", false, idTipo, db).ToList();
                    vf.AddRange(list);
                }
            }
            if (acts != null)
            {
                foreach (ActividadFarmacologica a in acts)
                {
                    list = GetDocumentosMed(a.Id.ToString(), "MULTIMEDIA", "MULTACTFARM", "ACTCOD", false, idTipo, db).ToList();
                    vf.AddRange(list);
                }
            }
            if (patologias != null)
            {
                foreach (Patologia p in patologias)
                {
                    list = GetDocumentosMed(p.Id.ToString(), "MULTIMEDIA", "MULTPATO", "CODIGOEN", false, idTipo, db).ToList();
                    vf.AddRange(list);
                }
            }
            // The same document can arrive through several paths, for example linked both to the
            // medicine and to one of its components.
            if (vf.Count > 0)
            {
                //Si se repite IdDocumento, dejamos solo uno.
                vf = vf.GroupBy(x => x.IdDocumento).Select(x => x.First()).ToList();

                // The caller receives one entry per type; an empty vf never gets here because that
                // case returns null.
                return OrganizaDocumentos(vf).ToList();
            }
            else
                return null;

        }
    }
}
