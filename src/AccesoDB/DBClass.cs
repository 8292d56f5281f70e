/*
 * Answers name searches and record lookups against several read-only SQLite files kept in the app
 * data "db" folder. A search text is split into words by SeparaPalabras. For each word, GetCodsPal
 * finds matching dictionary word ids, and one of the GetEspeunics methods maps those ids to record
 * codes, taking the codes found so far as a filter so that every further word narrows the set. The
 * remaining codes then select medicine, active ingredient, association or disease rows, read as
 * ResultadoBusquedaBoPlusApp and ordered by name. Each method opens its own connection when none
 * is passed, so a passed connection must point at the database that method names.
 */
using BotPlusApp.Models;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SQLite;
using System.Data;
using System.IO.Compression;
using System.Linq;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        const string basehref = "https://app.example";

        /// <summary>
        /// Splits search text into distinct words. The listed punctuation becomes spaces, the text
        /// is split on single spaces, and empty pieces are dropped. Words keep their order of first
        /// appearance, and duplicates are removed by exact, case-sensitive comparison, so "Ácido
        /// (acetil)-salicílico, ácido" gives Ácido, acetil, salicílico, ácido. Tabs and other
        /// whitespace do not separate words.
        /// </summary>
        public static IEnumerable<string> SeparaPalabras(string texto) {
            texto = texto.Replace(",", " ");
            texto = texto.Replace(";", " ");
            texto = texto.Replace("(", " ");
            texto = texto.Replace(")", " ");
            texto = texto.Replace("-", " ");
            texto = texto.Replace("_", " ");
            texto = texto.Replace("\"", " ");
            texto = texto.Replace("'", " ");
            texto = texto.Replace("/", " ");
            texto = texto.Replace("\\", " ");
            var ret = texto.Split(' ');
            var res = new List<string>();
            foreach(var r in ret) {
                var palabra = r.Trim();
                if(palabra!="" && !res.Contains(palabra)) {
                    res.Add(palabra);
                }
            }
            return res;
        }

        /// <summary>
        /// Every database file sits in the "db" subfolder of the app data directory, so
        /// "IndicesDB.db" resolves to AppDataDirectory/db/IndicesDB.db. The path is built whether
        /// or not the file exists.
        /// </summary>
        public static string GetDBPath(string dbName) {
            string path = Path.Combine(FileSystem.Current.AppDataDirectory, "db");

            return Path.Combine(path, dbName);
        }

        /// <summary>
        /// Opens a new read-only connection. Under sqlite-net, FullMutex serializes use of the
        /// connection, PrivateCache gives it its own cache, and the final true stores DateTime
        /// values as ticks.
        /// </summary>
        public static SQLiteConnection GetDB(string dbName) {
            return new SQLiteConnection(GetDBPath(dbName), SQLiteOpenFlags.ReadOnly | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.PrivateCache, true);
        }
        /// <summary>
        /// Returns the ESPEUNIC codes indexed under any dictionary word that matches pal, limited
        /// to cods when cods is non-empty, so a caller can narrow its set one word at a time. The
        /// word ids come from GetCodsPal, which opens its own connection. A failing query yields
        /// null instead of an empty sequence, and callers handle the two cases differently.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsPal(string pal, IEnumerable<int> cods, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "IndicesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            var codsPal = GetCodsPal(pal, opb).ToList();
            // Word ids are integers joined straight into the IN list. SQLite accepts an empty IN
            // list, so when pal matches no word this query returns no rows.
            string query = "Select * FROM INDICEPALABRAS WHERE IDPALABRA IN ( " + string.Join(",", codsPal.ToArray()) + ") ";
            if (cods == null) {
                cods = new List<int>();
            }
            // A null or empty cods means no filter, which is how the first word of a search gets
            // every matching code. For example, word ids 4 and 9 with cods {100, 200} give
            // "IDPALABRA IN (4,9) and ESPEUNIC IN (100,200)".
            if (cods.ToList().Count > 0) {
                query += " and ESPEUNIC IN (" + string.Join(",", cods) + ") ";
            }

            try {
                // Query reads all rows inside the try, so only the projection to ESPEUNIC is
                // deferred. A code indexed under several matching words appears once per row, so
                // the result can hold duplicates.
                return db.Query<IndicePalabras>(query).Select(item => item.ESPEUNIC);
            } catch(Exception) { }
            return null;
        }

        /// <summary>
        /// Same narrowing lookup as GetEspeunicsPal, run against the INDICEPALABRASPA table.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsPAPal(string pal, IEnumerable<int> cods, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "IndicesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            var codsPal = GetCodsPal(pal, opb).ToList();
            string query = "Select * FROM INDICEPALABRASPA WHERE IDPALABRA IN ( " + string.Join(",", codsPal.ToArray()) + ") ";
            if (cods == null) {
                cods = new List<int>();
            }
            if (cods.ToList().Count > 0) {
                query += " and ESPEUNIC IN (" + string.Join(",", cods) + ") ";
            }

            try {
                return db.Query<IndicePalabras>(query).Select(item => item.ESPEUNIC);
            } catch(Exception) { }
            return null;
        }

        /// <summary>
        /// Same narrowing lookup as GetEspeunicsPal, run against the INDICEPALABRASASO table.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsAsoPal(string pal, IEnumerable<int> cods, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "IndicesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            var codsPal = GetCodsPal(pal, opb).ToList();
            string query = "Select * FROM INDICEPALABRASASO WHERE IDPALABRA IN ( " + string.Join(",", codsPal.ToArray()) + ") ";
            if (cods == null) {
                cods = new List<int>();
            }
            if (cods.ToList().Count > 0) {
                query += " and ESPEUNIC IN (" + string.Join(",", cods) + ") ";
            }

            try {
                return db.Query<IndicePalabras>(query).Select(item => item.ESPEUNIC);
            } catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Same narrowing lookup as GetEspeunicsPal, run against the INDICEPALABRASPATOLO table.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsPatoPal(string pal, IEnumerable<int> cods, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "IndicesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            var codsPal = GetCodsPal(pal, opb).ToList();
            string query = "Select * FROM INDICEPALABRASPATOLO WHERE IDPALABRA IN ( " + string.Join(",", codsPal.ToArray()) + ") ";
            if (cods == null) {
                cods = new List<int>();
            }
            if (cods.ToList().Count > 0) {
                query += " and ESPEUNIC IN (" + string.Join(",", cods) + ") ";
            }

            try {
                return db.Query<IndicePalabras>(query).Select(item => item.ESPEUNIC);
            } catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Returns the dictionary word ids whose text matches pal. Returns no ids if the query
        /// throws.
        /// </summary>
        public static IEnumerable<int> GetCodsPal(string pal, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "IndicesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            string patron = pal + "%";
            // When opb is 1 and the word has more than three characters, the pattern matches the
            // word anywhere; otherwise it matches only as a prefix. For example, "ibu" gives
            // "ibu%" and "profeno" gives "%profeno%", while with opb 0 "profeno" gives "profeno%".
            if (pal.Length > 3 && opb == 1) {
                patron = "%" + pal + "%";
            } else {
                patron = pal + "%";
            }
            // Accents are stripped from the pattern, and ñ becomes the LIKE single-character
            // wildcard "_". So "niño" searches "%ni_o%", which also matches "nino".
            patron = QuitaAcentos(patron);
            string query = "Select IDPALABRA As Codigo, PALABRA AS VALOR from PALABRAS WHERE PALABRA LIKE ? COLLATE NOACCENTS";
            try {
                IEnumerable<CodigoValor> qr =  db.Query<CodigoValor>(query, patron);
                // The wildcard lets any letter stand in for ñ, so the rows are filtered back in
                // memory to those whose text contains the original word after ToUpper. The
                // comparison uses pal with its accents, so for "niño" a row "NIÑO" is kept and
                // "nino" is dropped.
                if(pal.IndexOf("ñ") >= 0 || pal.IndexOf("Ñ") >= 0) {
                    List<CodigoValor> datos = new List<CodigoValor>();
                    foreach(CodigoValor item in qr) {
                        if (item.Valor.ToUpper().Contains(pal.ToUpper())) {
                            datos.Add(item);
                        }
                    }
                    qr = datos;
                }
                return qr.Select(item => item.Codigo);
            } catch (Exception) { }
            return new List<int>();
        }

        /// <summary>
        /// Folds the acute, grave, diaeresis and circumflex forms of the five vowels, in both
        /// cases, to plain vowels. Ñ and ñ become "_" so they act as a LIKE wildcard. Any character
        /// not listed, such as ç, passes through unchanged.
        /// </summary>
        public static string QuitaAcentos(string modelo) {
            modelo = modelo.Replace("Ñ", "_").Replace("ñ", "_");
            modelo = modelo.Replace("Á", "A").Replace("á", "a");
            modelo = modelo.Replace("É", "E").Replace("é", "e");
            modelo = modelo.Replace("Í", "I").Replace("í", "i");
            modelo = modelo.Replace("Ó", "O").Replace("ó", "o");
            modelo = modelo.Replace("Ú", "U").Replace("ú", "u");
            modelo = modelo.Replace("À", "A").Replace("à", "a");
            modelo = modelo.Replace("È", "E").Replace("è", "e");
            modelo = modelo.Replace("Ì", "I").Replace("ì", "i");
            modelo = modelo.Replace("Ò", "O").Replace("ò", "o");
            modelo = modelo.Replace("Ù", "U").Replace("ù", "u");
            modelo = modelo.Replace("Ä", "A").Replace("ä", "a");
            modelo = modelo.Replace("Ë", "E").Replace("ë", "e");
            modelo = modelo.Replace("Ï", "I").Replace("ï", "i");
            modelo = modelo.Replace("Ö", "O").Replace("ö", "o");
            modelo = modelo.Replace("Ü", "U").Replace("ü", "u");
            modelo = modelo.Replace("Â", "A").Replace("â", "a");
            modelo = modelo.Replace("Ê", "E").Replace("ê", "e");
            modelo = modelo.Replace("Î", "I").Replace("î", "i");
            modelo = modelo.Replace("Ô", "O").Replace("ô", "o");
            modelo = modelo.Replace("Û", "U").Replace("û", "u");
            return modelo;
        }

        /// <summary>
        /// Medicine search. Each word of txt narrows the codes left by the previous word, so a
        /// result must match every word. For example, if the first word gives {10, 11, 12} and the
        /// second, filtered by those codes, gives {11}, only medicine 11 is read. The loop stops at
        /// the first word that yields an empty list, and the result is then empty.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByName(string txt, int opb=1, SQLiteConnection db = null) {
            string dataBaseName = "MedicamentosDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            List<ResultadoBusquedaBoPlusApp> res;
            List<string> palabras = SeparaPalabras(txt).ToList();
            List<int> cods = new List<int>();
            bool sal = false;
            if (palabras.Count > 0) {
                for (int i = 0; i < palabras.Count && !sal; i++) {
                    // The index lookup opens IndicesDB itself. db here points at MedicamentosDB,
                    // so it is not passed on.
                    cods = GetEspeunicsPal(palabras[i], cods, opb)?.ToList();
                    if(cods != null) {
                        if(cods.Count <= 0) {
                            sal = true;
                        }
                    } else {
                        cods = new List<int>();
                    }
                }
                if(cods.Count > 0) {
                    string query = "SELECT * FROM MEDICAMENTOS WHERE id in (" + string.Join(",", cods) + ") ORDER BY NombreCompleto ";
                    res = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
                    if (res != null) {
                        res = RellenaIntoleranciasMed(res).ToList();
                        res = RellenaAmbitoHyNotificado(res).ToList();
                    }
                } else {
                    res = new List<ResultadoBusquedaBoPlusApp>();
                }
            } else {
                res = new List<ResultadoBusquedaBoPlusApp>();
            }

            return res;
        }

        /// <summary>
        /// Reads active ingredients by id in the same result shape as medicines, filling the
        /// columns this table lacks with NULL or empty strings. A DENCOD of 7 is labelled as an
        /// excipient. A CODESTADO of 0 to 3 becomes a text state, and any other value, or NULL,
        /// becomes ''.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetPAsByListaIDs(IEnumerable<int> ids, bool SoloAutorizados = false, SQLiteConnection db = null) {
            string dataBaseName = "PActivosDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            // The ids are joined unquoted into the IN list, so an empty ids gives an empty list
            // and no rows.
            string query = @"SELECT PRINACT.CODACT AS [Id], 
                                RTRIM(PRINACT.CODIGOPA) AS [Codigo], 
                                RTRIM(PRINACT.DENOFI)  AS [NombreCompleto], 
                                'PAH' AS [CodTipoRegistro],
                                CASE WHEN PRINACT.DENCOD = 7 THEN 'Excipiente' 
                                                            ELSE 'Principio activo uso humano' 
                                                            END AS [TipoRegistro],
                                NULL AS [PVPiva], 
                                TABLA_PA_COMERCIALIZADOS.CODESTADO AS [IdEstadoAutorizacion],
                                CASE WHEN TABLA_PA_COMERCIALIZADOS.CODESTADO = 0 THEN 'Comercializado'
                                        ELSE CASE WHEN TABLA_PA_COMERCIALIZADOS.CODESTADO = 1 THEN 'Suspendido' 
                                        ELSE CASE WHEN TABLA_PA_COMERCIALIZADOS.CODESTADO = 2 THEN 'Anulado'
                                        ELSE CASE WHEN TABLA_PA_COMERCIALIZADOS.CODESTADO = 3 THEN 'No comercializado'
                                        ELSE '' END END END END AS [EstadoAutorizacion], 
                                NULL AS [IdLaboratorio],
                                '' AS [Laboratorio], 
                                '' AS [Financiado],
                                '' AS [Receta],
                                '' AS [ProblemaSuministro]
                                ,URLImagen AS URLImagenEnvase
                                FROM PActivos AS PRINACT 
                                LEFT JOIN TABLA_PA_COMERCIALIZADOS ON TABLA_PA_COMERCIALIZADOS.CODACT = PRINACT.CODACT
                                WHERE PRINACT.CODACT in (" + string.Join(",", ids) + ") " ;
            // With SoloAutorizados, only rows in state 0 remain. Because the LEFT JOIN gives a
            // NULL state to ingredients absent from TABLA_PA_COMERCIALIZADOS, those ingredients
            // are excluded as well.
            if(SoloAutorizados) {
                query += @"
                    AND TABLA_PA_COMERCIALIZADOS.CODESTADO = 0
                ";
            }
            query += " ORDER BY NombreCompleto ";
            List<ResultadoBusquedaBoPlusApp> res = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
            if (res != null) {
                res = RellenaIntoleranciasPA(res).ToList();
            }

            return res;
        }

        /// <summary>
        /// Runs the same word-by-word narrowing as GetMedsByName over INDICEPALABRASPA. It then
        /// reads only ingredients in state 0 through GetPAsByListaIDs, reusing this PActivosDB
        /// connection.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetPAsByName(string txt, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "PActivosDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            List<ResultadoBusquedaBoPlusApp> res;
            List<string> palabras = SeparaPalabras(txt).ToList();
            List<int> cods = new List<int>();
            bool sal = false;
            if (palabras.Count > 0) {
                for (int i = 0; i < palabras.Count && !sal; i++) {
                    cods = GetEspeunicsPAPal(palabras[i], cods, opb)?.ToList();
                    if (cods != null) {
                        if (cods.Count <= 0) {
                            sal = true;
                        }
                    } else {
                        cods = new List<int>();
                    }
                }
                if (cods.Count > 0) {
                    res = GetPAsByListaIDs(cods, true, db).ToList();
                    if (res != null) {
                        res = RellenaIntoleranciasPA(res).ToList();
                    }
                } else {
                    res = new List<ResultadoBusquedaBoPlusApp>();
                }
            } else {
                res = new List<ResultadoBusquedaBoPlusApp>();
            }

            return res;
        }

        /// <summary>
        /// Runs the same narrowing over INDICEPALABRASASO, then reads only associations in state 0
        /// through GetAsosByListaIDs. Unlike the medicine and ingredient searches, no filling step
        /// follows.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetAsosByName(string txt, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "PActivosDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            List<ResultadoBusquedaBoPlusApp> res;
            List<string> palabras = SeparaPalabras(txt).ToList();
            List<int> cods = new List<int>();
            bool sal = false;
            if (palabras.Count > 0) {
                for (int i = 0; i < palabras.Count && !sal; i++) {
                    cods = GetEspeunicsAsoPal(palabras[i], cods, opb)?.ToList();
                    if (cods != null) {
                        if (cods.Count <= 0) {
                            sal = true;
                        }
                    } else {
                        cods = new List<int>();
                    }
                }
                if (cods.Count > 0) {
                    res = GetAsosByListaIDs(cods, true, db).ToList();
                } else {
                    res = new List<ResultadoBusquedaBoPlusApp>();
                }
            } else {
                res = new List<ResultadoBusquedaBoPlusApp>();
            }

            return res;
        }

        /// <summary>
        /// Association counterpart of GetPAsByListaIDs, with the same state texts, drawn from
        /// Asociaciones joined to TABLA_ASO_COMERCIALIZADOS. Every row gets the 'ASOH' type, there
        /// is no excipient case, and there is no image column.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetAsosByListaIDs(IEnumerable<int> ids, bool SoloAutorizados = false, SQLiteConnection db = null) {
            string dataBaseName = "PActivosDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            string query = @"SELECT ASOCIACIONES.CODASO AS [Id], 
                                RTRIM(ASOCIACIONES.CODIGOPA) AS [Codigo], 
                                RTRIM(ASOCIACIONES.DESCRIPCION)  AS [NombreCompleto], 
                                'ASOH' AS [CodTipoRegistro],
                                'Asociación uso humano' AS [TipoRegistro],
                                NULL AS [PVPiva], 
                                TABLA_ASO_COMERCIALIZADOS.CODESTADO AS [IdEstadoAutorizacion],
                                CASE WHEN TABLA_ASO_COMERCIALIZADOS.CODESTADO = 0 THEN 'Comercializado'
                                     ELSE CASE WHEN TABLA_ASO_COMERCIALIZADOS.CODESTADO = 1 THEN 'Suspendido' 
                                     ELSE CASE WHEN TABLA_ASO_COMERCIALIZADOS.CODESTADO = 2 THEN 'Anulado'
                                     ELSE CASE WHEN TABLA_ASO_COMERCIALIZADOS.CODESTADO = 3 THEN 'No comercializado'
                                     ELSE '' END END END END AS [EstadoAutorizacion], 
                                NULL AS [IdLaboratorio],
                                '' AS [Laboratorio], 
                                '' AS [Financiado],
                                '' AS [Receta],
                                '' AS [ProblemaSuministro]
                                FROM Asociaciones 
                                LEFT JOIN TABLA_ASO_COMERCIALIZADOS ON TABLA_ASO_COMERCIALIZADOS.CODASO = ASOCIACIONES.CODASO
                                WHERE ASOCIACIONES.CODASO in (" + string.Join(",", ids) + ") ";
            // As with ingredients, this state filter also drops associations that have no row in
            // the joined table.
            if (SoloAutorizados) {
                    query += @"
                    AND TABLA_ASO_COMERCIALIZADOS.CODESTADO = 0
                ";
            }
            query += " ORDER BY NombreCompleto ";
            return db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
        }

        /// <summary>
        /// Disease search. Codes come from INDICEPALABRASPATOLO in IndicesDB, then rows are read
        /// from Enfermedades in EnfermedadesDB, ordered by disease name and left without any
        /// authorization state.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetPatosByName(string txt, int opb = 1, SQLiteConnection db = null) {
            string dataBaseName = "EnfermedadesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            List<ResultadoBusquedaBoPlusApp> res;
            List<string> palabras = SeparaPalabras(txt).ToList();
            List<int> cods = new List<int>();
            bool sal = false;
            if (palabras.Count > 0) {
                for (int i = 0; i < palabras.Count && !sal; i++) {
                    cods = GetEspeunicsPatoPal(palabras[i], cods, opb)?.ToList();
                    if (cods != null) {
                        if (cods.Count <= 0) {
                            sal = true;
                        }
                    } else {
                        cods = new List<int>();
                    }
                }
                if (cods.Count > 0) {
                    string query = @"SELECT 
                                IdEnfermedad AS [Id], 
                                '' AS [Codigo], 
                                RTRIM(Enfermedad)  AS [NombreCompleto], 
                                'PATH' AS [CodTipoRegistro],
                                'Enfermedad humana' AS [TipoRegistro],
                                NULL AS [PVPiva], 
                                NULL AS [IdEstadoAutorizacion],
                                NULL AS [EstadoAutorizacion], 
                                NULL AS [IdLaboratorio],
                                '' AS [Laboratorio], 
                                '' AS [Financiado],
                                '' AS [Receta],
                                '' AS [ProblemaSuministro]
                                FROM Enfermedades 
                                WHERE idEnfermedad in (" + string.Join(",", cods) + ") ORDER BY Enfermedad ";
                    res = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
                } else {
                    res = new List<ResultadoBusquedaBoPlusApp>();
                }
            } else {
                res = new List<ResultadoBusquedaBoPlusApp>();
            }

            return res;
        }

        /// <summary>
        /// Returns the medicine with the given id, or null when no row matches. Only the first row
        /// is used.
        /// </summary>
        public static FichaSimpleMUH GetFichaMUH(int id, SQLiteConnection db = null) {
            string dataBaseName = "MedicamentosDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            // Besides every MEDICAMENTOS column, the query adds PFacturacion under the name PFact,
            // plus null columns named Laboratorio and FormaFarma.
            string query = "SELECT *, PFacturacion AS PFact, null As Laboratorio, Null as FormaFarma FROM MEDICAMENTOS WHERE id = " + id.ToString() + " ";
            FichaSimpleMUH res = db.Query<FichaSimpleMUH>(query).FirstOrDefault();
            // Sustituible is trimmed only when it is present, so a null value stays null.
            if(res != null && res.Sustituible!=null) {
                res.Sustituible = res.Sustituible.Trim();
            }
            return res;
        }

        /// <summary>
        /// Finds the grouping that medicine id belongs to in region idCCAA through AgrupHomoMed,
        /// taking the first row if several match. It then sets LiteralPMenor and LiteralPMasBajo
        /// from that region's labels, and esFM selects the PVPMENOR_FM key instead of PVPMENOR.
        /// When there is no grouping, it returns null and looks up no labels.
        /// </summary>
        public static AgrupacionHomogenea GetAgrupacion(int id, int idCCAA, bool esFM = false, SQLiteConnection db = null) {
            string dataBaseName = "AgrupacionesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            string query = @"SELECT AgrupHomo.* 
                        FROM AgrupHomo 
                        INNER JOIN AgrupHomoMed ON AgrupHomoMed.IdAgrup = AgrupHomo.IdAgrup
                        WHERE AgrupHomoMed.Id = " + id.ToString() + @"
                        AND AgrupHomo.IdCCAA = " + idCCAA.ToString();
            AgrupacionHomogenea res = db.Query<AgrupacionHomogenea>(query).FirstOrDefault();
            
            if(res != null) {
                if(esFM) {
                    // The labels come from LITERALESCAMPOS in the same AgrupacionesDB, so db is
                    // passed on and no second connection is opened.
                    res.LiteralPMenor = GetLiteral("PVPMENOR_FM", idCCAA, db);
                } else {
                    res.LiteralPMenor = GetLiteral("PVPMENOR", idCCAA, db);
                }
                res.LiteralPMasBajo = GetLiteral("PVPMASBAJO", idCCAA, db);
            }

            return res;
        }

        /// <summary>
        /// Same as GetAgrupacion, but looks the grouping up directly by its Codigo and always uses
        /// the PVPMENOR label. A null cod is bound as an empty string.
        /// </summary>
        public static AgrupacionHomogenea GetAgrupacionByCod(string cod, int idCCAA, SQLiteConnection db = null) {
            string dataBaseName = "AgrupacionesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            string query = @"SELECT AgrupHomo.* 
                        FROM AgrupHomo 
                        WHERE AgrupHomo.Codigo = ?
                        AND AgrupHomo.IdCCAA = " + idCCAA.ToString();
            AgrupacionHomogenea res = db.Query<AgrupacionHomogenea>(query, cod ?? "").FirstOrDefault();

            if (res != null) {
                res.LiteralPMenor = GetLiteral("PVPMENOR", idCCAA, db);
                res.LiteralPMasBajo = GetLiteral("PVPMASBAJO", idCCAA, db);
            }

            return res;
        }

        /// <summary>
        /// Returns the Literal text for field campo in region idCCAA, using the first row if
        /// several match. It returns an empty string when no row exists.
        /// </summary>
        public static string GetLiteral(string campo, int idCCAA, SQLiteConnection db = null) {
            string dataBaseName = "AgrupacionesDB.db";
            if (db == null) {
                db = GetDB(dataBaseName);
            }
            string query = "select Literal AS Literal from LITERALESCAMPOS WHERE CAMPO=? AND CCAA = " + idCCAA.ToString();
            LiteralCampo res = db.Query<LiteralCampo>(query, campo ?? "").FirstOrDefault();
            if(res!=null) {
                return res.Literal;
            }
            return "";
        }

        /// <summary>
        /// Copies each public property that has both a getter and a setter from source to target,
        /// skips null values, and returns target. Value-type properties are never null once boxed,
        /// so they always overwrite: a source int of 0 replaces a target 5, while a null string
        /// leaves the target's value. Properties come from the static type T, so members that exist
        /// only on a derived runtime type are not copied.
        /// </summary>
        public static T CopyValues<T>(T target, T source) {
            foreach(System.Reflection.PropertyInfo prop in typeof(T).GetProperties().Where(prop => prop.CanRead && prop.CanWrite)) {
                var value = prop.GetValue(source, null);
                if (value != null)
                    prop.SetValue(target, value, null);
            }
            return target;
        }

        /// <summary>
        /// Gives the default value of a type: a zeroed boxed instance for value types, such as 0
        /// for int or false for bool, and null for reference types. For a nullable type such as
        /// int?, Activator.CreateInstance also returns null.
        /// </summary>
        public static object GetDefault(Type type) {
            if (type.IsValueType)
                return Activator.CreateInstance(type);

            return null;
        }
    }
}
