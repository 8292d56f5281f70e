/*
 * Builds active-ingredient (PA) and association (ASO) records and their linked multimedia
 * documents by reading several SQLite files. The document methods start from one ingredient, or
 * from every component of an association. For each they gather warning messages, pharmacological
 * activities, ATC groups at levels 1 to 5 and indication pathologies, and query one link table per
 * source. They then merge the rows, drop repeated document ids and group the result with
 * OrganizaDocumentos. The card methods read a flat SQL row, copy it into the richer card, then add
 * pictograms, sections, state, narcotic and doping descriptions, synonyms, the ATC ancestry and
 * activities. Connections are optional parameters, and the methods open their own file through
 * GetDB when given null.
 */
using SQLite;
using System.Linq;
using System.Collections.Generic;
using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        /// <summary>
        /// Metodo para obtener los documentos de un principio activo a partir de su id y el tipo (Multimedia o Documentación adicional)
        /// </summary>
        /// <param name="idTipo">3 Multimedia 4 Documentación adicional</param>
        /// <param name="db">Conexión a la db</param>
        /// <returns>Lista de documentos</returns>
        public static IEnumerable<DocumentosDeTipo> GetDocumentosPA(int id, int idTipo = 0, SQLiteConnection db = null)
        {
            //obtenemos los datos previos para PA
            //mensajes
            List<MensajesConPicto> listaMensajes = GetMensajesAdvertenciasPA(id).ToList<MensajesConPicto>();
            // Messages and activities are read before any document query because each of their ids
            // becomes the key into its own link table below.
            List<ActividadFarmacologica> listaActividades = GetActividadesPA(id).ToList<ActividadFarmacologica>();

            // The ingredient's ATC code is resolved once and then asked for its group at each
            // level 1 to 5. A level with no group comes back null, and its document query further
            // down is skipped.
            string codATC = GetCodGTPA(id);
            GrupoATC g1 = GetGrupoATC(codATC, 1);
            GrupoATC g2 = GetGrupoATC(codATC, 2);
            GrupoATC g3 = GetGrupoATC(codATC, 3);
            GrupoATC g4 = GetGrupoATC(codATC, 4);
            GrupoATC g5 = GetGrupoATC(codATC, 5);
            // Only the Indicaciones epigraphs are used here. Their text ids lead to the
            // pathologies whose documents are added last.
            List<EpigrafeTexto> epigrafes = GetEpigrafesPA(id, (int)enumTipoEpigrafe.Indicaciones).ToList<EpigrafeTexto>();
            List<Patologia> listaIndicaciones = null;
            if (epigrafes != null)
            {
                List<int> idsTextos = new List<int>();
                foreach (EpigrafeTexto e in epigrafes)
                {
                    // Union keeps each text id once, so epigraphs that share texts do not repeat
                    // them. For example, {1,2} followed by {2,3} gives {1,2,3}.
                    idsTextos = idsTextos.Union(e.IdsTextos).ToList<int>();
                }
                listaIndicaciones = GetIndicaciones(idsTextos).ToList<Patologia>();
            }


            string dbFile = "MultimediaDB.db";
            // The multimedia connection is opened only when the caller passed none. The lookups
            // above are called without it.
            if (db == null)
            {
                db = GetDB(dbFile);
            }

            List<Documento> returnValue = new List<Documento>();
            List<Documento> tmpList;

            // Documents linked straight to the ingredient come first. The arguments name the link
            // table and key column for each source, and the boolean is passed as true only for ATC
            // group codes.
            tmpList = GetDocumentosMed(id.ToString(), "MULTIMEDIA", "PRINMULT", "CODACT", false, idTipo, db).ToList<Documento>();
            returnValue.AddRange(tmpList);

            //agrupaciones
            if (g1 != null)
            {
                // Each ATC level that exists adds the documents tied to that group code through
                // MULTGTATC. They are appended in level order, 1 to 5.
                tmpList = GetDocumentosMed(g1.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpList);
            }

            if (g2 != null)
            {
                tmpList = GetDocumentosMed(g2.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpList);
            }

            if (g3 != null)
            {
                tmpList = GetDocumentosMed(g3.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpList);
            }

            if (g4 != null)
            {
                tmpList = GetDocumentosMed(g4.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpList);
            }

            if (g5 != null)
            {
                tmpList = GetDocumentosMed(g5.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpList);
            }

            if (listaMensajes != null)
            {
                foreach (MensajesConPicto m in listaMensajes)
                {
                    // One query runs per warning message, keyed by its message id in
                    // MULTMENSADVER.
                    tmpList = GetDocumentosMed(m.IdMensaje.ToString(), "MULTIMEDIA", "MULTMENSADVER", "CODMENS", false, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }
            }

            if (listaActividades != null)
            {
                foreach (ActividadFarmacologica m in listaActividades)
                {
                    // One query runs per pharmacological activity, keyed by the activity id in
                    // MULTACTFARM.
                    tmpList = GetDocumentosMed(m.Id.ToString(), "MULTIMEDIA", "MULTACTFARM", "ACTCOD", false, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }
            }

            if (listaIndicaciones != null)
            {
                foreach (Patologia p in listaIndicaciones)
                {
                    // Indication pathologies come last. When the same document also hangs from an
                    // earlier source, the earlier row is the one that survives deduplication.
                    tmpList = GetDocumentosMed(p.Id.ToString(), "MULTIMEDIA", "MULTPATO", "CODIGOEN", false, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }
            }


            if (returnValue.Count > 0)
            {
                // Several sources can return the same document, for example a document linked both
                // to the ingredient and to one of its ATC levels. Keeping the first row per
                // IdDocumento removes those repeats before grouping.
                returnValue = returnValue.GroupBy(x => x.IdDocumento).Select(x => x.First()).ToList<Documento>();
                // GroupBy keeps keys in the order it first meets them, so the source order above
                // carries through into OrganizaDocumentos. OrganizaDocumentos then turns the flat
                // list into per-type entries.
                return OrganizaDocumentos(returnValue).ToList<DocumentosDeTipo>();
            }
            else
            {
                // An ingredient with no documents at all yields null rather than an empty list, so
                // callers must check for null.
                return null;
            }

        }


        /// <summary>
        /// Metodo para obtener los documentos de un principio activo de un ASO a partir de su id y el tipo (Multimedia o Documentación adicional)
        /// </summary>
        /// <param name="idTipo">3 Multimedia 4 Documentación adicional</param>
        /// <param name="db">Conexión a la db</param>
        /// <returns>Lista de documentos</returns>
        public static IEnumerable<DocumentosDeTipo> GetDocumentosAso(int idaso, int idTipo = 0, SQLiteConnection db = null)
        {
            // The association is treated as the sum of its components. Each component id goes
            // through the same gathering as GetDocumentosPA, and the association's own ATC groups
            // are added after the loop.
            List<CodigoValor> listaIdsPrincipiosAso = GetListaComponentesASO(idaso).ToList<CodigoValor>();
            List<Documento> returnValue = new List<Documento>();

            foreach (CodigoValor pa in listaIdsPrincipiosAso)
            {
                //obtenemos los datos previos para PA
                //mensajes
                int id = pa.Codigo;
                List<MensajesConPicto> listaMensajes = GetMensajesAdvertenciasPA(id).ToList<MensajesConPicto>();
                List<ActividadFarmacologica> listaActividades = GetActividadesPA(id).ToList<ActividadFarmacologica>();

                string codATC = GetCodGTPA(id);
                GrupoATC g1 = GetGrupoATC(codATC, 1);
                GrupoATC g2 = GetGrupoATC(codATC, 2);
                GrupoATC g3 = GetGrupoATC(codATC, 3);
                GrupoATC g4 = GetGrupoATC(codATC, 4);
                GrupoATC g5 = GetGrupoATC(codATC, 5);
                List<EpigrafeTexto> epigrafes = GetEpigrafesPA(id, (int)enumTipoEpigrafe.Indicaciones).ToList<EpigrafeTexto>();
                List<Patologia> listaIndicaciones = null;
                if (epigrafes != null)
                {
                    List<int> idsTextos = new List<int>();
                    foreach (EpigrafeTexto e in epigrafes)
                    {
                        idsTextos = idsTextos.Union(e.IdsTextos).ToList<int>();
                    }
                    listaIndicaciones = GetIndicaciones(idsTextos).ToList<Patologia>();
                }


                string dbFile = "MultimediaDB.db";
                // The connection is opened for the first component when none was passed. Later
                // components reuse it, because db is no longer null by then.
                if (db == null)
                {
                    db = GetDB(dbFile);
                }
                List<Documento> tmpList;


                tmpList = GetDocumentosMed(id.ToString(), "MULTIMEDIA", "PRINMULT", "CODACT", false, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpList);

                //agrupaciones
                if (g1 != null)
                {
                    tmpList = GetDocumentosMed(g1.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }

                if (g2 != null)
                {
                    tmpList = GetDocumentosMed(g2.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }

                if (g3 != null)
                {
                    tmpList = GetDocumentosMed(g3.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }

                if (g4 != null)
                {
                    tmpList = GetDocumentosMed(g4.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }

                if (g5 != null)
                {
                    tmpList = GetDocumentosMed(g5.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                    returnValue.AddRange(tmpList);
                }

                if (listaMensajes != null)
                {
                    foreach (MensajesConPicto m in listaMensajes)
                    {
                        tmpList = GetDocumentosMed(m.IdMensaje.ToString(), "MULTIMEDIA", "MULTMENSADVER", "CODMENS", false, idTipo, db).ToList<Documento>();
                        returnValue.AddRange(tmpList);
                    }
                }

                if (listaActividades != null)
                {
                    foreach (ActividadFarmacologica m in listaActividades)
                    {
                        tmpList = GetDocumentosMed(m.Id.ToString(), "MULTIMEDIA", "MULTACTFARM", "ACTCOD", false, idTipo, db).ToList<Documento>();
                        returnValue.AddRange(tmpList);
                    }
                }

                if (listaIndicaciones != null)
                {
                    foreach (Patologia p in listaIndicaciones)
                    {
                        tmpList = GetDocumentosMed(p.Id.ToString(), "MULTIMEDIA", "MULTPATO", "CODIGOEN", false, idTipo, db).ToList<Documento>();
                        returnValue.AddRange(tmpList);
                    }
                }

            }

            //ASO
            string codATCAso = GetCodGTAso(idaso);
            // The association has its own ATC code, separate from its components' codes. Its group
            // levels add documents only after every component's documents.
            GrupoATC g1aso = GetGrupoATC(codATCAso, 1);
            GrupoATC g2aso = GetGrupoATC(codATCAso, 2);
            GrupoATC g3aso = GetGrupoATC(codATCAso, 3);
            GrupoATC g4aso = GetGrupoATC(codATCAso, 4);
            GrupoATC g5aso = GetGrupoATC(codATCAso, 5);

            List<Documento> tmpListaso;

            //agrupaciones
            if (g1aso != null)
            {
                tmpListaso = GetDocumentosMed(g1aso.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpListaso);
            }

            if (g2aso != null)
            {
                tmpListaso = GetDocumentosMed(g2aso.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpListaso);
            }

            if (g3aso != null)
            {
                tmpListaso = GetDocumentosMed(g3aso.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpListaso);
            }

            if (g4aso != null)
            {
                tmpListaso = GetDocumentosMed(g4aso.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpListaso);
            }

            if (g5aso != null)
            {
                tmpListaso = GetDocumentosMed(g5aso.Codigo, "MULTIMEDIA", "MULTGTATC", "GTEATCCOD", true, idTipo, db).ToList<Documento>();
                returnValue.AddRange(tmpListaso);
            }

            if (returnValue.Count > 0)
            {
                // Documents shared by several components, or by a component and an association
                // group, collapse to their first row. A component's row therefore wins over an
                // association group row.
                returnValue = returnValue.GroupBy(x => x.IdDocumento).Select(x => x.First()).ToList<Documento>();
                return OrganizaDocumentos(returnValue).ToList<DocumentosDeTipo>();
            }
            else
            {
                // Null is returned when nothing was found for any component or group.
                return null;
            }

        }


        /// <summary>
        /// Reads one ingredient's flat card row by CODACT. The LEFT JOINs keep the ingredient even
        /// with no marketing, doping or abuse row; in that case the joined columns are NULL in SQL.
        /// FirstOrDefault gives null for an unknown id and keeps only the first row if a join
        /// multiplies rows.
        /// </summary>
        public static FichaPASimple GetFichaPASimple(int id, SQLiteConnection db = null)
        {
            
            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }

            // Dopaje is 'Sí' only when DOPAJE is 'S'. Psicotropo is 'Sí' whenever an ABUSOPA row
            // exists. TipoPA and CodTipoRegistro are fixed literals on every row, and Codigo is
            // trimmed while CodATC reads the same column untrimmed.
            string query = @"SELECT PRINACT.CODACT AS Id,
		                            RTRIM(PRINACT.CODIGOPA) AS Codigo,
		                            RTRIM(PRINACT.DENOFI) AS NombreCompleto,
                                    'H' AS TipoPA,
		                            RTRIM(PRINACT.CODCAS) AS CodCAS,
		                            RTRIM(PRINACT.FOREMP) AS FormulaEmpirica,
                                    PRINACT.PESMOL AS PesoMolecular,
		                            PRINACT.CODIGOPA AS CodATC,
                                    CASE WHEN DOPAJEPA.DOPAJE='S' THEN 'Sí' ELSE 'No' END AS Dopaje,
                                    DOPAJEPA.COD_DOPAJE AS CodDopaje,
                                    CASE WHEN ABUSOPA.CODABUSO IS NULL THEN 'No' ELSE 'Sí' END AS Psicotropo,
                                    ABUSOPA.CODABUSO AS CodPsicotropo,
                                    CASE WHEN PRINACT.DENCOD=7 THEN 'Sí' ELSE 'No' END AS Excipiente,
                                    PRINACT.FORGRAF AS IdImgFG,
                                    TABLA_PA_COMERCIALIZADOS.CODESTADO AS IdEstadoAuto,
                                    'PAH' As CodTipoRegistro,
                                    URLImagen
                            FROM PACTIVOS AS PRINACT 
                            LEFT JOIN TABLA_PA_COMERCIALIZADOS ON TABLA_PA_COMERCIALIZADOS.CODACT = PRINACT.CODACT
							LEFT JOIN DOPAJEPA ON PRINACT.CODACT=DOPAJEPA.CODACT
							LEFT JOIN ABUSOPA ON PRINACT.CODACT=ABUSOPA.CODACT
                            WHERE PRINACT.CODACT = ?
                        ";
            return db.Query<FichaPASimple>(query, id).FirstOrDefault();
        }


        /// <summary>
        /// Builds the full card in this order: the flat row, pictograms, sections, state, narcotic
        /// and doping descriptions, synonyms, the ATC ancestry and both activity lists.
        /// </summary>
        public static FichaPA GetFichaPA(int id, SQLiteConnection db = null)
        {


            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }
            // The flat row is read on the same connection and copied into the new card. Every
            // later step works from the copied fields rather than from pasimple.
            FichaPASimple pasimple = GetFichaPASimple(id, db);
            FichaPA returnValue = new FichaPA();
            CopyValues(returnValue, pasimple);

            returnValue.Pictogramas = GetPictogramasPA(id);

            returnValue.Apartados = GetApartadosPA(id);

            // State 4 is looked up with the description of state 2. The id stored on the card is
            // changed as well, not just the text.
            if (returnValue.IdEstadoAuto == 4)
            {
                returnValue.IdEstadoAuto = 2;
            }

            returnValue.EstadoAuto = GetEstadoAuto(returnValue.IdEstadoAuto);

            // The narcotic and doping descriptions are fetched only when the flat row carried a
            // positive code. A code of zero or less leaves those fields unset by this method.
            if (returnValue.CodPsicotropo>0)
            {
                returnValue.EstupefacientePsicotropo = GetPsicotropo(returnValue.CodPsicotropo,db);
            }

            if (returnValue.CodDopaje > 0)
            {
                returnValue.DescripcionDopaje = GetDopaje(returnValue.CodDopaje, db);
            }

            // Synonyms are read by the card's Id, which comes from the same CODACT as id.
            returnValue.Sinonimias = GetSinonimiasPA(returnValue.Id,db);



            //Datos de grupos
            if (returnValue.Codigo != "" && returnValue.Codigo != null)
            {
                // The ATC ancestry starts at the group for the ingredient's code and follows Padre
                // upward. Each group is stored in the slot that matches its Nivel.
                FichaPA_Grupos grupos = new FichaPA_Grupos();
                // From here db points to the groups file, and the connection passed in is not used
                // again.
                db = GetDB("GruposDB.db");
                GrupoATC atc = GetGrupoATC(returnValue.Codigo, db);
                // At most five groups are visited. A level-5 code with a full chain fills levels
                // 5, 4, 3, 2 and 1 in that order. A group with no Padre ends the walk early and
                // leaves the remaining slots null.
                for (int i = 0; atc != null && i < 5; i++)
                {
                    // A Nivel outside 1 to 5 fills no slot, but the walk still moves on to its
                    // parent.
                    switch (atc.Nivel)
                    {
                        case 1:
                            grupos.GATCNivel1 = atc;
                            break;
                        case 2:
                            grupos.GATCNivel2 = atc;
                            break;
                        case 3:
                            grupos.GATCNivel3 = atc;
                            break;
                        case 4:
                            grupos.GATCNivel4 = atc;
                            break;
                        case 5:
                            grupos.GATCNivel5 = atc;
                            break;
                    }
                    if (atc.Padre != null)
                    {
                        atc = GetGrupoATC(atc.Padre, db);
                    }
                    else
                    {
                        atc = null;
                    }
                }
                returnValue.DatosGrupos = grupos;
            }
            //Obtenemos Actividades Farmacológicas y Características metabólicas
            db = GetDB("ActividadesDB.db");
            // Both lists come from the same method and are told apart only by the type code AF or
            // AM.
            returnValue.ActividadesFarmacologicas = GetActividadesPA(id,"AF");
            returnValue.CaracteristicasMetabolicas = GetActividadesPA(id,"AM");



            return returnValue;
        }

        /// <summary>
        /// Looks up the abuse class description by CODABUSO and returns null when no row matches.
        /// </summary>
        public static Psicotropo GetPsicotropo(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }
            string query = @"SELECT 
                            RTRIM(Descripcion) AS DescripcionPsicotropo
                            ,CODABUSO AS Id 
                            from ABUSOS WHERE CODABUSO = ?
                        ";
            return db.Query<Psicotropo>(query,id).FirstOrDefault();
        }


        /// <summary>
        /// Reads the doping description into the same Psicotropo shape as GetPsicotropo, with Id
        /// taken from COD_DOPAJE, so both share one model.
        /// </summary>
        public static Psicotropo GetDopaje(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }
            string query = @"SELECT 
                            RTRIM(Descripcion) AS DescripcionPsicotropo
                            ,COD_DOPAJE AS Id 
                            from DOPAJE WHERE COD_DOPAJE = ?
                        ";
            return db.Query<Psicotropo>(query, id).FirstOrDefault();
        }

        /// <summary>
        /// Returns only the trimmed synonym names. CODSIN is selected to fill CodigoValor, but the
        /// projection drops it.
        /// </summary>
        public static IEnumerable<string> GetSinonimiasPA(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }
            string query = @"SELECT CODSIN AS Codigo, RTRIM(SINONIM.NOMSIN) As Valor
                            FROM SINONIM
                            WHERE SINONIM.CODACT = ?
                        ";
            IEnumerable<CodigoValor> lisSinonimias = db.Query<CodigoValor>(query, id);

            if (lisSinonimias != null)
            {
                // The projection is lazy over the query results, so it runs when the caller
                // enumerates it.
                return lisSinonimias.Select(item => item.Valor);
            }
            return null;
        }

        /// <summary>
        /// Metodo para obtener la información de una ASO a partir de su codigo
        /// </summary>
        public static FichaASO GetFichaAso(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }

            // An unknown association gives a null flat row, and the method returns null without
            // building anything.
            FichaASOSimple fichaASOSimple = GetFichaAsoSimple(id, db);
            if (fichaASOSimple!=null)
            {
                FichaASO fichaASO = new FichaASO();
                CopyValues(fichaASO, fichaASOSimple);
                // Component cards come ordered by CODACT, and the loop below depends on that order
                // when several components carry descriptions.
                fichaASO.PrincipiosActivos = GetFichasPAFromAso(id, db);
                fichaASO.CodTipoRegistro = "ASOH";
                // Psicotropo and Dopaje start as 'No' and become 'Sí' as soon as any component has
                // that flag. The association therefore reports the union of its components' flags.
                fichaASO.Psicotropo = "No";
                fichaASO.Dopaje = "No";
                fichaASO.Pictogramas = GetPictogramasPAs(fichaASO.PrincipiosActivos.Select(item => item.Id));
                foreach (FichaPASimple pa in fichaASO.PrincipiosActivos)
                {
                    // These lookups are called without the connection, so each one opens its own
                    // through GetDB. When several components have a description, the one from the
                    // last component in CODACT order stays on the card. A lookup that finds no row
                    // leaves the earlier value in place.
                    Psicotropo psi = GetPsicotropo(pa.CodPsicotropo);
                    if (psi!=null)
                    {
                        fichaASO.EstupefacientePsicotropo = psi;
                    }
                    if (pa.Psicotropo == "Sí")
                    {
                        fichaASO.Psicotropo = "Sí";
                    }
                    if (pa.Dopaje == "Sí")
                    {
                        fichaASO.Dopaje = "Sí";
                    }
                    Psicotropo dop = GetDopaje(pa.CodDopaje);
                    if (dop != null)
                    {
                        fichaASO.DescripcionDopaje = dop;
                    }
                }
                // As with single ingredients, state 4 is shown as state 2, both in the id and in
                // the looked-up description.
                if (fichaASO.IdEstadoAuto == 4)
                {
                    fichaASO.IdEstadoAuto = 2;
                }
                fichaASO.EstadoAuto = GetEstadoAuto(fichaASO.IdEstadoAuto);

                //Datos de grupos
                if ((fichaASO.CodATC != null && fichaASO.CodATC != "") || (fichaASO.Codigo != null && fichaASO.Codigo != ""))
                {
                    // The group walk needs either code. Codigo is preferred, and CodATC is used
                    // only when Codigo is null or empty.
                    FichaPA_Grupos grupos = new FichaPA_Grupos();
                    string codAUsar = fichaASO.Codigo;
                    if (codAUsar == "" || codAUsar == null)
                    {
                        codAUsar = fichaASO.CodATC;
                    }

                    db = GetDB("GruposDB.db");
                    GrupoATC atc = GetGrupoATC(codAUsar, db);
                    // This is the same bounded parent walk as in GetFichaPA: up to five groups,
                    // each stored by its Nivel, stopping at a group without Padre.
                    for (int i = 0; atc != null && i < 5; i++)
                    {
                        switch (atc.Nivel)
                        {
                            case 1:
                                grupos.GATCNivel1 = atc;
                                break;
                            case 2:
                                grupos.GATCNivel2 = atc;
                                break;
                            case 3:
                                grupos.GATCNivel3 = atc;
                                break;
                            case 4:
                                grupos.GATCNivel4 = atc;
                                break;
                            case 5:
                                grupos.GATCNivel5 = atc;
                                break;
                        }
                        if (atc.Padre != null)
                        {
                            atc = GetGrupoATC(atc.Padre, db);
                        }
                        else
                        {
                            atc = null;
                        }
                    }
                    fichaASO.DatosGrupos = grupos;
                }

                //Obtenemos Actividades Farmacológicas y Características metabólicas
                db = GetDB("ActividadesDB.db");

                // Activities are gathered across all component ids in one call each, once for AF
                // and once for AM.
                fichaASO.ActividadesFarmacologicas = GetActividadesPAs(fichaASO.PrincipiosActivos.Select(item => item.Id),"AF", db);
                fichaASO.CaracteristicasMetabolicas = GetActividadesPAs(fichaASO.PrincipiosActivos.Select(item => item.Id), "AM", db);


                // Sections are built from the component ids together with the combined doping flag
                // as a boolean. A single doping component therefore affects the sections of the
                // whole association.
                fichaASO.Apartados = GetApartadosASO(fichaASO.PrincipiosActivos.Select(item => item.Id), fichaASO.Dopaje=="Sí");




                return fichaASO;
            }
            return null;
        }

        /// <summary>
        /// Returns the flat cards of every component of an association. The INNER JOIN with
        /// PRINASOC limits rows to ingredients linked to CODASO, and the LEFT JOINs and CASE
        /// columns behave as in GetFichaPASimple. ORDER BY gives the CODACT order that GetFichaAso
        /// relies on, and an association with no links yields an empty sequence.
        /// </summary>
        public static IEnumerable<FichaPASimple> GetFichasPAFromAso(int id, SQLiteConnection db = null)
        {
            string dbFile = "PActivosDB.db";
            if (db == null)
            {
                db = GetDB(dbFile);
            }
            string query = @"SELECT PRINACT.CODACT AS Id,
		                            RTRIM(PRINACT.CODIGOPA) AS Codigo,
		                            RTRIM(PRINACT.DENOFI) AS NombreCompleto,
                                    'H' AS TipoPA,
		                            RTRIM(PRINACT.CODCAS) AS CodCAS,
		                            RTRIM(PRINACT.FOREMP) AS FormulaEmpirica,
                                    PRINACT.PESMOL AS PesoMolecular,
		                            PRINACT.CODIGOPA AS CodATC,
                                    CASE WHEN DOPAJEPA.DOPAJE='S' THEN 'Sí' ELSE 'No' END AS Dopaje,
                                    DOPAJEPA.COD_DOPAJE AS CodDopaje,
                                    CASE WHEN ABUSOPA.CODABUSO IS NULL THEN 'No' ELSE 'Sí' END AS Psicotropo,
                                    ABUSOPA.CODABUSO AS CodPsicotropo,
                                    CASE WHEN PRINACT.DENCOD=7 THEN 'Sí' ELSE 'No' END AS Excipiente,
                                    PRINACT.FORGRAF AS IdImgFG,
                                    TABLA_PA_COMERCIALIZADOS.CODESTADO AS IdEstadoAuto,
                                    'PAH' As CodTipoRegistro
                                    ,URLImagen
                            FROM PACTIVOS AS PRINACT 
                            INNER JOIN PRINASOC ON PRINASOC.CODACT = PRINACT.CODACT
                            LEFT JOIN TABLA_PA_COMERCIALIZADOS ON TABLA_PA_COMERCIALIZADOS.CODACT = PRINACT.CODACT
							LEFT JOIN DOPAJEPA ON PRINACT.CODACT=DOPAJEPA.CODACT
							LEFT JOIN ABUSOPA ON PRINACT.CODACT=ABUSOPA.CODACT
                            WHERE PRINASOC.CODASO = ?
                            ORDER BY PRINASOC.CODACT
                        ";
            return db.Query<FichaPASimple>(query, id);
        }
    }

}
