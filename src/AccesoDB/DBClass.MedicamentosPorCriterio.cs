using SQLite;
using BotPlusApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByAgrupHomo(int id, bool sinIva = false, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null)
                db = GetDB(dbName);

            // If GetEspeunicsAH returned null, ToList would throw here; the shown Query results
            // are never null in practice, so an empty group simply leads to the empty-list branch.
            List<int> ListaIdsMeds = GetEspeunicsAH(id).ToList();

            List<ResultadoBusquedaBoPlusApp> result;
            if (ListaIdsMeds.Count > 0)
            {
                // Preparamos la consulta:
                string query = @"SELECT *  
                        , CASE WHEN PrecioNotificado = 'S' 
                             THEN PFacturacion ";
                if (sinIva)
                    query += " ELSE PVPsinIVA ";
                else
                    query += " ELSE PVPiva ";

                query += @"
                        END AS [AuxDbl] 
                        FROM MEDICAMENTOS
                        WHERE id in (" + String.Join(",", ListaIdsMeds) + ") ORDER BY NombreCompleto ";

                result = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
                if (result != null)
                {
                    // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                    result = RellenaIntoleranciasMed(result).ToList();
                    // Intolerances are filled before scope and notified-price data; both helpers
                    // return new sequences, so the result must be reassigned each time.
                    result = RellenaAmbitoHyNotificado(result).ToList();
                }
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            return result;
        }

        /// <summary>
        /// Returns the medicine ids of a homogeneous group. The returned sequence is lazy over the
        /// query list, so callers that enumerate twice should materialize it.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsAH(int idAH, SQLiteConnection db = null)
        {
            string dbName = "AgrupacionesDB.db";
            if (db == null)
                db = GetDB(dbName);

            // Preparamos la consulta:
            string query = "Select Id as Codigo, '' AS Valor FROM AgrupHomoMed " +
                            "WHERE IdAgrup = " + idAH.ToString();

            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetPAsByActividad(int id, SQLiteConnection db = null)
        {
            string dbName = "PActivosDB.db";
            if (db == null)
                db = GetDB(dbName);

            // The active-ingredient lookup runs against ActividadesDB, separate from the
            // PActivosDB connection used below for the details.
            List<int> listaIDs = GetIdsPrinactByAF(id).ToList();
            List<ResultadoBusquedaBoPlusApp> result;
            if (listaIDs.Count > 0)
            {
                // Passing db here reuses the already-open PActivosDB connection instead of letting
                // the callee open its own.
                result = GetPAsByListaIDs(listaIDs, true, db).ToList();
                if (result != null)
                {
                    // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                    result = RellenaIntoleranciasPA(result).ToList();
                }
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            return result;
        }

        public static IEnumerable<int> GetIdsPrinactByAF(int idAF, SQLiteConnection db = null)
        {
            string dbName = "ActividadesDB.db";
            if (db == null)
                db = GetDB(dbName);

            // Preparamos la consulta:
            string query = "Select IdPA as Codigo, '' AS Valor FROM ActividadesPA " +
                            "WHERE IdActividad = " + idAF.ToString();

            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when no row matches the given test id, because FirstOrDefault finds
        /// nothing.
        /// </summary>
        public static CodigoValor GetAnalisisById(int id, SQLiteConnection db = null)
        {
            string dbName = "AnalisisDB.db";
            if (db == null)
                db = GetDB(dbName);

            // Preparamos la consulta:
            string query = "Select IdAnalisis as Codigo, Analisis AS Valor FROM Analisis " +
                            "WHERE IdAnalisis = " + id.ToString();
            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetPAsByAnalisis(int id, SQLiteConnection db = null)
        {
            string dbName = "PActivosDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> listaIDs = GetIdsPrinactByAna(id).ToList();
            List<ResultadoBusquedaBoPlusApp> result;
            if (listaIDs.Count > 0)
            {
                result = GetPAsByListaIDs(listaIDs, true, db).ToList();
                if (result != null)
                {
                    // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                    result = RellenaIntoleranciasPA(result).ToList();
                }
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            return result;
        }

        public static IEnumerable<int> GetIdsPrinactByAna(int idAnalisis, SQLiteConnection db = null)
        {
            string dbName = "AnalisisDB.db";
            if (db == null)
                db = GetDB(dbName);

            // Preparamos la consulta:
            string query = "Select IdPA as Codigo, '' AS Valor FROM AnalisisPact " +
                            "WHERE IdAnalisis = " + idAnalisis.ToString() + " GROUP BY IdPA ";

            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsConAlgunPA(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> ListaIdsMeds = GetIdsMedConAlgunPA(ids).ToList();

            List<ResultadoBusquedaBoPlusApp> result;
            if (ListaIdsMeds.Count > 0)
            {
                // Preparamos la consulta:
                string query = "SELECT * FROM MEDICAMENTOS WHERE id in (" + String.Join(",", ListaIdsMeds) + ") ORDER BY NombreCompleto ";

                result = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
                if (result != null)
                {
                    // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                    result = RellenaIntoleranciasMed(result).ToList();
                    result = RellenaAmbitoHyNotificado(result).ToList();
                }
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            return result;
        }

        /// <summary>
        /// An empty id list gives an inner "IN ()", which SQLite accepts and which matches nothing. A medicine
        /// can appear once per matching composition, so ids may repeat, but the later "id in (...)"
        /// select collapses them.
        /// </summary>
        public static IEnumerable<int> GetIdsMedConAlgunPA(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            // Cargamos los ids de Medicamentos que contienen alguno de los PA en sus Composiciones.
            string dbName = "ComposicionesDB.db";
            if (db == null)
                db = GetDB(dbName);

            string query = @"select Composiciones.IdMed as Codigo, '' AS Valor 
                        from Composiciones 
                        where IdCompos in (Select IdCompos from Componentes where IdPA in (" + String.Join(",", ids.ToArray()) + "))";
            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsConAso(int id, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null)
                db = GetDB(dbName);

            // The association's component list is kept because its Count is the reference for the
            // exact-match flag computed below.
            List<CodigoValor> ListaComps = GetListaComponentesASO(id).ToList();
            List<int> ListaIds = GetIdsMedConPAs(ListaComps.Select(item => item.Codigo)).ToList();
            List<ResultadoBusquedaBoPlusApp> result;
            if (ListaIds.Count > 0)
            {
                // Preparamos la consulta:
                string query = "SELECT * FROM MEDICAMENTOS WHERE id in (" + String.Join(",", ListaIds) + ") ORDER BY NombreCompleto ";

                result = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
                if (result != null)
                {
                    // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                    result = RellenaIntoleranciasMed(result).ToList();
                    result = RellenaAmbitoHyNotificado(result).ToList();
                }
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            // Añadimos el campo auxiliar que indica si es el más exacto. (Que contenga todos los componentes sin excepción)
            foreach (var item in result)
            {
                // The composition count is read from ComposicionesDB for every result row, one
                // connection and query per medicine, so the cost grows with the result size.
                SQLiteConnection dbComp = GetDB("ComposicionesDB.db");
                List<CodigoValor> ListaComps2 = GetListaComponentes((int)item.Id, dbComp).ToList();
                item.AuxInt = ListaComps2.Count;
                // AuxStr is "S" when the medicine has exactly as many components as the
                // association; since every result already contains all of them (see
                // GetIdsMedConPAs), equal counts mean no extra components. Example: association
                // with 2 components, medicine with 3 gives "N".
                if (item.AuxInt == ListaComps.Count) // Es ASO exacto
                {
                    item.AuxStr = "S";
                }
                else
                {
                    item.AuxStr = "N";
                }
            }
            return result;
        }

        public static IEnumerable<int> GetIdsMedConPAs(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            // Cargamos los ids de Medicamentos que contienen todos los PA en sus Composiciones.
            string dbName = "ComposicionesDB.db";
            if (db == null)
                db = GetDB(dbName);

            // The "0=0" seed lets each id append its own "AND IdCompos in (...)" clause, so a
            // composition must contain every listed active ingredient. With an empty list no
            // clause is added and every IdMed in Composiciones is returned.
            string query = @"select Composiciones.IdMed as Codigo, '' AS Valor 
                        from Composiciones 
                        where 0=0 ";
            // One subquery is added per id, so query length and cost grow linearly with the number
            // of active ingredients in the association.
            foreach (int i in ids)
            {
                query = query + @"AND IdCompos in (Select IdCompos from Componentes where IdPA = " + i.ToString() + @")
                        ";
            }
            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsConPA(int id, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> ListaIds = GetIdsMedConPA(id).ToList();
            List<ResultadoBusquedaBoPlusApp> result;
            if (ListaIds.Count > 0)
            {
                // Preparamos la consulta:
                string query = "SELECT * FROM MEDICAMENTOS WHERE id in (" + String.Join(",", ListaIds) + ") ORDER BY NombreCompleto ";

                result = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
                if (result != null)
                {
                    // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                    result = RellenaIntoleranciasMed(result).ToList();
                    result = RellenaAmbitoHyNotificado(result).ToList();
                }
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            // Añadimos el campo auxiliar que indica si es el PA único.
            foreach (var item in result)
            {
                SQLiteConnection dbComp = GetDB("ComposicionesDB.db");
                List<CodigoValor> ListaComps2 = GetListaComponentes((int)item.Id, dbComp).ToList();
                item.AuxInt = ListaComps2.Count;
                // AuxStr is "S" only when the medicine has exactly one component, which must then
                // be the requested active ingredient.
                if (item.AuxInt == 1) // Es el PA único.
                {
                    item.AuxStr = "S";
                }
                else
                {
                    item.AuxStr = "N";
                }
            }
            return result;
        }

        public static IEnumerable<int> GetIdsMedConPA(int id, SQLiteConnection db = null)
        {
            // Cargamos los ids de Medicamentos que contienen el PA en sus Composiciones.
            string dbName = "ComposicionesDB.db";
            if (db == null)
                db = GetDB(dbName);

            string query = @"select Composiciones.IdMed as Codigo, '' AS Valor 
                        from Composiciones 
                        where IdCompos in (Select IdCompos from Componentes where IdPA = " + id.ToString() + ")";
            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetAsosConAlgunPA(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string dbName = "PActivosDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> listaIDs = GetIdsAsoConAlgunPA(ids).ToList();
            List<ResultadoBusquedaBoPlusApp> result;
            if (listaIDs.Count > 0)
            {
                // Associations are returned without the intolerance fill that the other
                // active-ingredient lookups perform.
                result = GetAsosByListaIDs(listaIDs, true, db).ToList();
            }
            else
            {
                // Creamos lista vacía:
                result = (new List<ResultadoBusquedaBoPlusApp>()).ToList();
            }
            return result;
        }

        public static IEnumerable<int> GetIdsAsoConAlgunPA(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            // Cargamos los ids de asociaciones que contienen alguno de los PA.
            string dbName = "PActivosDB.db";
            if (db == null)
                db = GetDB(dbName);

            string query = "select PRINASOC.CODASO as Codigo, '' AS Valor " +
                "from PRINASOC where CODACT in (" + String.Join(",", ids.ToArray()) + ")";
            var items = db.Query<CodigoValor>(query);
            if (items != null)
            {
                return items.Select(item => item.Codigo);
            }
            else
            {
                return null;
            }
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsIndicados(int id, SQLiteConnection db = null)
        {
            // Indications and adverse reactions search the disease and its descendants (depth
            // argument 4), while contraindications and precautions use ascendants, so a broader
            // parent disease still applies.
            var idsIndicFiltrado = GetTextosIndicaciones(GetIdsDescendientes(id, 4));

            string dbName = "EpigrafesDB.db";
            if (db == null)
                db = GetDB(dbName);

            // Both lookups share the EpigrafesDB connection: text ids are matched against
            // medicines and against active ingredients separately, and the two lists are
            // concatenated, medicines first.
            List<int> listaIDsMeds = GetMedsConTexto(idsIndicFiltrado, db).ToList();
            List<int> listaIDsPAs = GetPAsConTexto(idsIndicFiltrado, db).ToList();

            List<ResultadoBusquedaBoPlusApp> result = new List<ResultadoBusquedaBoPlusApp>();
            // With no matching medicines the ids list is empty and the IN clause matches nothing.
            var ListaMeds = GetMedsByListaIDs(listaIDsMeds).ToList();
            if (ListaMeds != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaMeds = RellenaIntoleranciasMed(ListaMeds).ToList();
                ListaMeds = RellenaAmbitoHyNotificado(ListaMeds).ToList();
            }
            if (ListaMeds != null) result.AddRange(ListaMeds);

            var ListaPAs = GetPAsByListaIDs(listaIDsPAs, true).ToList();
            if (ListaPAs != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaPAs = RellenaIntoleranciasPA(ListaPAs).ToList();
            }
            if (ListaPAs != null) result.AddRange(ListaPAs);
            return result;
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsContraindicados(int id, SQLiteConnection db = null)
        {
            // Ascendants are used here so contraindications declared for broader parent diseases
            // also match.
            var idsTextosFiltrado = GetTextosContraindicaciones(GetIdsAscendientes(id, 4));

            string dbName = "EpigrafesDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> listaIDsMeds = GetMedsConTexto(idsTextosFiltrado, db).ToList();
            List<int> listaIDsPAs = GetPAsConTexto(idsTextosFiltrado, db).ToList();

            List<ResultadoBusquedaBoPlusApp> result = new List<ResultadoBusquedaBoPlusApp>();
            var ListaMeds = GetMedsByListaIDs(listaIDsMeds).ToList();
            if (ListaMeds != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaMeds = RellenaIntoleranciasMed(ListaMeds).ToList();
                ListaMeds = RellenaAmbitoHyNotificado(ListaMeds).ToList();
            }
            if (ListaMeds != null) result.AddRange(ListaMeds);

            var ListaPAs = GetPAsByListaIDs(listaIDsPAs, true).ToList();
            if (ListaPAs != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaPAs = RellenaIntoleranciasPA(ListaPAs).ToList();
            }
            if (ListaPAs != null) result.AddRange(ListaPAs);
            return result;
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsPrecaucion(int id, SQLiteConnection db = null)
        {
            var idsTextosFiltrado = GetTextosPrecauciones(GetIdsAscendientes(id, 4));

            string dbName = "EpigrafesDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> listaIDsMeds = GetMedsConTexto(idsTextosFiltrado, db).ToList();
            List<int> listaIDsPAs = GetPAsConTexto(idsTextosFiltrado, db).ToList();

            List<ResultadoBusquedaBoPlusApp> result = new List<ResultadoBusquedaBoPlusApp>();
            var ListaMeds = GetMedsByListaIDs(listaIDsMeds).ToList();
            if (ListaMeds != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaMeds = RellenaIntoleranciasMed(ListaMeds).ToList();
                ListaMeds = RellenaAmbitoHyNotificado(ListaMeds).ToList();
            }
            if (ListaMeds != null) result.AddRange(ListaMeds);

            var ListaPAs = GetPAsByListaIDs(listaIDsPAs, true).ToList();
            if (ListaPAs != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaPAs = RellenaIntoleranciasPA(ListaPAs).ToList();
            }
            if (ListaPAs != null) result.AddRange(ListaPAs);
            return result;
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsRAdversas(int id, SQLiteConnection db = null)
        {
            var idsTextosFiltrado = GetTextosRAdversas(GetIdsDescendientes(id, 4));

            string dbName = "EpigrafesDB.db";
            if (db == null)
                db = GetDB(dbName);

            List<int> listaIDsMeds = GetMedsConTexto(idsTextosFiltrado, db).ToList();
            List<int> listaIDsPAs = GetPAsConTexto(idsTextosFiltrado, db).ToList();

            List<ResultadoBusquedaBoPlusApp> result = new List<ResultadoBusquedaBoPlusApp>();
            var ListaMeds = GetMedsByListaIDs(listaIDsMeds).ToList();
            if (ListaMeds != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaMeds = RellenaIntoleranciasMed(ListaMeds).ToList();
                ListaMeds = RellenaAmbitoHyNotificado(ListaMeds).ToList();
            }
            if (ListaMeds != null) result.AddRange(ListaMeds);

            var ListaPAs = GetPAsByListaIDs(listaIDsPAs, true).ToList();
            if (ListaPAs != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                ListaPAs = RellenaIntoleranciasPA(ListaPAs).ToList();
            }
            if (ListaPAs != null) result.AddRange(ListaPAs);
            return result;
        }

        //Medicamentos
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByListaIDs(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null)
                db = GetDB(dbName);

            // An empty sequence produces "IN ()", which SQLite accepts and which matches nothing.
            string query = @"SELECT * FROM MEDICAMENTOS WHERE id in (" + String.Join(",", ids) + ") ORDER BY NombreCompleto ";

            var meds = db.Query<ResultadoBusquedaBoPlusApp>(query).ToList();
            if (meds != null)
            {
                // Como en este select de medicamentos no hago join por Intolerancias, pues hay q rellenarlas a parte.
                meds = RellenaIntoleranciasMed(meds).ToList();
                meds = RellenaAmbitoHyNotificado(meds).ToList();
            }
            return meds;

        }

        // Lista de IDs de Indicaciones para los textos de todos los ids de descendientes.
        public static IEnumerable<int> GetTextosIndicaciones(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string dbName = "EnfermedadesRelDB.db";
            if (db == null)
                db = GetDB(dbName);

            // GROUP BY IdTexto keeps each text id once even when several descendant diseases share
            // the same indication text.
            string query = @"SELECT IdTexto as Codigo, '' AS Valor FROM Indicado WHERE idEnfermedad IN (" + String.Join(",", ids) + @")
                            GROUP BY IdTexto    
                        ";
            // Unlike the other id helpers, this one has no null check and relies on Query
            // returning a list.
            return db.Query<CodigoValor>(query).ToList().Select(item => item.Codigo);
        }
    }
}
