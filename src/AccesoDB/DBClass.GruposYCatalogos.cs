/*
 * Runs static lookup queries against several separate SQLite database files. Each method names its
 * own file and asks GetDB for a connection only when the caller passes none. Most queries project
 * rows into the shared CodigoValor or CodigoStrValor shapes, fill unused columns with constants,
 * and hand back just the code or the value part. Group searches run in two stages: a query gathers
 * ids by ATC prefix, active-ingredient code or VMPP group level, then a list loader turns them
 * into result rows. Some results are then enriched by the Rellena helpers. Disease hierarchy walks
 * repeat a parent or child lookup until the set stops growing or a depth limit is reached.
 */
using SQLite;
using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    /// <summary>
    /// Métodos estáticos para acceso la BBDD
    /// </summary>
    static partial class DBClass
    {
        /// <summary>
        /// Returns the distinct contraindication text ids linked to any of the given disease ids.
        /// The result is materialised with ToList before projecting, so the query runs at call time
        /// rather than when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<int> GetTextosContraindicaciones(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string provider = "EnfermedadesRelDB.db";
            if (db == null) db = GetDB(provider);

            // The ids are joined into the IN list, so {3,7} becomes "IN (3,7)". GROUP BY IdTexto
            // collapses a text shared by several diseases into one row. The empty Valor column
            // only fills the CodigoValor shape.
            string sql =
                $@"SELECT IdTexto as Codigo, '' AS Valor FROM Contraindicado WHERE idEnfermedad IN ({String.Join(",", ids)}) 
                            GROUP BY IdTexto    
                        ";
            return db.Query<CodigoValor>(sql).ToList().Select(item => item.Codigo);
        }
        /// <summary>
        /// Same pattern as the contraindication lookup, but reads the Precaucion table.
        /// </summary>
        public static IEnumerable<int> GetTextosPrecauciones(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string provider = "EnfermedadesRelDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"SELECT IdTexto as Codigo, '' AS Valor FROM Precaucion WHERE idEnfermedad IN ({String.Join(",", ids)}) 
                            GROUP BY IdTexto    
                        ";
            return db.Query<CodigoValor>(sql).ToList().Select(item => item.Codigo);
        }
        /// <summary>
        /// Same pattern again, over the RAdversa table.
        /// </summary>
        public static IEnumerable<int> GetTextosRAdversas(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string provider = "EnfermedadesRelDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"SELECT IdTexto as Codigo, '' AS Valor FROM RAdversa WHERE idEnfermedad IN ({String.Join(",", ids)}) 
                            GROUP BY IdTexto
                        ";
            return db.Query<CodigoValor>(sql).ToList().Select(item => item.Codigo);
        }
        /// <summary>
        /// Maps text ids to the Id column of TextosEspeci in the epigraph database. There is no
        /// grouping, so an Id linked to several of the given texts is returned once per match.
        /// </summary>
        public static IEnumerable<int> GetMedsConTexto(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string provider = "EpigrafesDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"SELECT Id as Codigo, '' AS Valor FROM TextosEspeci WHERE idTexto in ({String.Join(",", ids)}) ";
            return db.Query<CodigoValor>(sql).ToList().Select(item => item.Codigo);
        }
        /// <summary>
        /// Same as the medicine lookup above, but reads TextosPrinact.
        /// </summary>
        public static IEnumerable<int> GetPAsConTexto(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            string provider = "EpigrafesDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"SELECT Id as Codigo, '' AS Valor FROM TextosPrinact WHERE idTexto in ({String.Join(",", ids)}) ";
            return db.Query<CodigoValor>(sql).ToList().Select(item => item.Codigo);
        }
        /// <summary>
        /// Walks upward from one disease. It starts with {id} and replaces the set with
        /// GetIdsSuperiorPAT of the current set on each step. It stops when a step does not make
        /// the set larger or after gradomax steps.
        /// </summary>
        public static IEnumerable<int> GetIdsAscendientes(int id, int gradomax, SQLiteConnection db = null)
        {
            string provider = "EnfermedadesDB.db";
            if (db == null) db = GetDB(provider);
            List<int> response = new List<int>() { id };
            // The whole loop sits in the for header and the body is empty. Trace with gradomax 2:
            // size 0 < count 1, so the first lookup runs and size becomes 1. If that lookup
            // returns 3 ids, 1 < 3 allows the second lookup, and then iter 2 ends the walk. With
            // gradomax 0 no lookup runs and only {id} is returned.
            for (int size = 0, iter = 0; iter < gradomax && size < response.Count; size = response.Count, response = GetIdsSuperiorPAT(response, db).ToList(), iter++) ;
            return response;
        }
        /// <summary>
        /// Mirror of the ascendant walk, using GetIdsInferiorPAT to step down the hierarchy with
        /// the same stop rules.
        /// </summary>
        public static IEnumerable<int> GetIdsDescendientes(int id, int gradomax, SQLiteConnection db = null)
        {
            string provider = "EnfermedadesDB.db";
            if (db == null) db = GetDB(provider);
            List<int> response = new List<int>() { id };
            for (int size = 0, iter = 0; iter < gradomax && size < response.Count; size = response.Count, response = GetIdsInferiorPAT(response, db).ToList(), iter++) ;
            return response;
        }

        /// <summary>
        /// Collects medicine ids whose ATC code starts with the given prefix. It loads the full
        /// rows for them, then fills in intolerance data and then scope and notification data, in
        /// that order.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByGT(string id, SQLiteConnection db = null)
        {
            string provider = "DatosGeneralesMedDB.db";
            if (db == null) db = GetDB(provider);

            // GetEspeunicsByGT is called without a connection, so it obtains its own for
            // DatosGeneralesMedDB.db.
            var res = GetMedsByListaIDs(GetEspeunicsByGT(id).ToList()).ToList();
            if (res != null)
            {
                res = RellenaIntoleranciasMed(res).ToList();
                res = RellenaAmbitoHyNotificado(res).ToList();
            }

            return res;
        }
        /// <summary>
        /// Prefix match on three ATC level columns. The same id is bound to all three placeholders,
        /// so a medicine matches if any level column begins with it.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsByGT(string id, SQLiteConnection db = null)
        {
            string provider = "DatosGeneralesMedDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"Select Id as Codigo, '' AS Valor FROM DatosGeneralesMed 
                        WHERE CodATCN3 like ? || '%' 
                        OR CodATCN4 like ? || '%' 
                        OR CodATCN5 like ? || '%' 
                        ";
            var res = db.Query<CodigoValor>(sql, id, id, id);
            if (res != null)
                return res.Select(item => item.Codigo);
            else
                return null;
        }
        /// <summary>
        /// Finds association codes by prefix, then loads them through GetAsosByListaIDs with the
        /// flag set to true. No enrichment step follows, unlike the medicine and active-ingredient
        /// variants.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetAsosByGT(string id, SQLiteConnection db = null)
        {
            string provider = "PActivosDB.db";
            if (db == null) db = GetDB(provider);

            return GetAsosByListaIDs(GetCodasoByGT(id).ToList(), true).ToList();
        }
        /// <summary>
        /// Prefix match on either Codtre or CodigoPA, with the id bound twice.
        /// </summary>
        public static IEnumerable<int> GetCodasoByGT(string id, SQLiteConnection db = null)
        {
            string provider = "PActivosDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"Select Codaso as Codigo, '' AS Valor FROM Asociaciones 
                        WHERE Codtre like ? || '%' 
                        OR CodigoPA like ? || '%' 
                        ";
            var res = db.Query<CodigoValor>(sql, id, id);
            if (res != null)
                return res.Select(item => item.Codigo);
            else
                return null;
        }

        /// <summary>
        /// Loads active ingredients whose CodigoPA starts with the given code, then adds
        /// intolerance data to each.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetPAsByGT(string id, SQLiteConnection db = null)
        {
            string provider = "PActivosDB.db";
            if (db == null) db = GetDB(provider);

            var res = GetPAsByListaIDs(GetCodactByGT(id).ToList(), true).ToList();
            if (res != null)
            {
                res = RellenaIntoleranciasPA(res).ToList();
            }
            return res;
        }
        public static IEnumerable<int> GetCodactByGT(string id, SQLiteConnection db = null)
        {
            string provider = "PActivosDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"Select Codact as Codigo, '' AS Valor FROM PActivos 
                        WHERE CodigoPA like ? || '%' 
                        ";
            var res = db.Query<CodigoValor>(sql, id);
            if (res != null)
                return res.Select(item => item.Codigo);
            else
                return null;
        }

        /// <summary>
        /// Level 1 reaches two steps down. It joins VMPP groups to their VMP parent and keeps those
        /// whose VMP parent is the given code. The constant Codigo only fills the shape, because
        /// just Valor is returned.
        /// </summary>
        public static IEnumerable<string> GetCodsGrupoVMPPByNivel1(string cod, SQLiteConnection db = null)
        {
            string provider = "GruposDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"Select 1 as Codigo, rtrim(GruposVMPP.Codigo) AS Valor FROM GruposVMPP INNER JOIN GruposVMP ON GruposVMPP.PADRE=GruposVMP.Codigo
                        WHERE GruposVMP.Padre = ? 
                        ";
            var res = db.Query<CodigoValor>(sql, cod);
            if (res != null)
                return res.Select(item => item.Valor);
            else
                return null;
        }
        /// <summary>
        /// Level 2 returns the VMPP groups whose direct parent is the given code.
        /// </summary>
        public static IEnumerable<string> GetCodsGrupoVMPPByNivel2(string cod, SQLiteConnection db = null)
        {
            string provider = "GruposDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"Select 1 as Codigo, rtrim(GruposVMPP.Codigo) AS Valor FROM GruposVMPP 
                        WHERE GruposVMPP.Padre = ? 
                        ";
            var res = db.Query<CodigoValor>(sql, cod);
            if (res != null)
                return res.Select(item => item.Valor);
            else
                return null;
        }
        /// <summary>
        /// Level 3 returns the given VMPP code itself, trimmed, and only if it exists.
        /// </summary>
        public static IEnumerable<string> GetCodsGrupoVMPPByNivel3(string cod, SQLiteConnection db = null)
        {
            string provider = "GruposDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"Select 1 as Codigo, rtrim(GruposVMPP.Codigo) AS Valor FROM GruposVMPP 
                        WHERE GruposVMPP.Codigo = ? 
                        ";
            var res = db.Query<CodigoValor>(sql, cod);
            if (res != null)
                return res.Select(item => item.Valor);
            else
                return null;
        }
        /// <summary>
        /// Chooses the group lookup by nivel 1, 2 or 3; any other level gives an empty code list.
        /// It then selects the medicines whose CodVMPP is in that list.
        /// </summary>
        public static IEnumerable<int> GetEspeunicsByGTVMP(string id, int nivel, SQLiteConnection db = null)
        {
            string provider = "DatosGeneralesMedDB.db";
            if (db == null) db = GetDB(provider);
            List<string> cods = null;
            // The group lookups are called without a connection, so they read GruposDB.db rather
            // than the DatosGeneralesMedDB.db connection used for the final query.
            if (nivel == 3) cods = GetCodsGrupoVMPPByNivel3(id).ToList();
            else if (nivel == 2) cods = GetCodsGrupoVMPPByNivel2(id).ToList();
            else if (nivel == 1) cods = GetCodsGrupoVMPPByNivel1(id).ToList();
            else cods = new List<string>();

            // One "?" is generated per code and the codes are bound as an object array. Two codes
            // produce "IN (?,?)", which keeps the code strings out of the SQL text.
            string sql =
                $@"Select Id as Codigo, '' AS Valor FROM DatosGeneralesMed 
                        WHERE CodVMPP IN ({String.Join(",", cods.Select(item => "?"))}) 
                        ";
            var res = db.Query<CodigoValor>(sql, cods.Cast<object>().ToArray());
            if (res != null)
                return res.Select(item => item.Codigo);
            else
                return null;
        }
        /// <summary>
        /// Same two-stage flow as GetMedsByGT, with the ids drawn from the VMPP group level instead
        /// of an ATC prefix.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsByGTVM(string id, int nivel, SQLiteConnection db = null)
        {
            string provider = "DatosGeneralesMedDB.db";
            if (db == null) db = GetDB(provider);

            var res = GetMedsByListaIDs(GetEspeunicsByGTVMP(id, nivel).ToList()).ToList();
            if (res != null)
            {
                res = RellenaIntoleranciasMed(res).ToList();
                res = RellenaAmbitoHyNotificado(res).ToList();
            }

            return res;
        }

        #region Formulas Magistrales
        /// <summary>
        /// Lists every compounded-formula record, ordered by name. AuxInt is 1 when TipoRegistro is
        /// 'Fórmula magistral' and 2 otherwise. For each row it then derives price, funding,
        /// dispensing and prescription fields from pricing groups and national plus regional data.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetFormulasMagistrales(int idccaa, SQLiteConnection db = null)
        {
            string provider = "MedicamentosDB.db";
            if (db == null)
                db = GetDB(provider);
            string sql =
                $@"Select *, CASE WHEN TipoRegistro='Fórmula magistral' THEN 1 ELSE 2 END AS AuxInt FROM Medicamentos
                        WHERE CodTipoRegistro = 'FM'
                        ORDER BY NombreCompleto
                        ";
            var res = db.Query<ResultadoBusquedaBoPlusApp>(sql);
            foreach (var item in res)
            {
                //PVPIVA
                db = GetDB("AgrupacionesDB.db");
                var agrah = GetAgrupacion((int)item.Id, idccaa, false, db);
                if (agrah != null)
                {
                    // For idccaa 16 the price comes from PVPMasBajo; for every other region it
                    // comes from PVPMenor. With no pricing group the price is 0.
                    if (idccaa == 16)
                        item.PVPIVA = agrah.PVPMasBajo;
                    else
                        item.PVPIVA = agrah.PVPMenor;
                }
                else
                    item.PVPIVA = 0f;

                //Financiado
                db = GetDB("DatosFarmaDB.db");
                var datosCC = GetDatosAutonomicos((int)item.Id, idccaa, db).ToList();
                var datosNac = GetDatosNacionales((int)item.Id, db).ToList();
                // National and regional data codes are merged so a code from either source counts.
                var datosCN = datosNac.Union(datosCC).Distinct().ToList();
                // The checks run in precedence order: FM_FI gives "S", then FM_PI gives "X", then
                // FM_EX gives "N", and none of them gives an empty string. With codes {FM_PI,
                // FM_AN}, Financiado is "X", AuxStr is "AN", AuxStr2 is "N" and Receta is "MSR".
                if (datosCN.Any(df => df.CodigoDato == "FM_FI"))
                    item.Financiado = "S";
                else if (datosCN.Any(df => df.CodigoDato == "FM_PI"))
                    item.Financiado = "X";
                else if (datosCN.Any(df => df.CodigoDato == "FM_EX"))
                    item.Financiado = "N";
                else
                    item.Financiado = "";

                //PS
                if (datosCN.Any(df => df.CodigoDato == "FM_EX"))
                    item.AuxStr = "";
                else
                 if (datosCN.Any(df => df.CodigoDato == "FM_AR"))
                    item.AuxStr = "AR";
                else if (datosCN.Any(df => df.CodigoDato == "FM_AN"))
                    item.AuxStr = "AN";
                else
                    item.AuxStr = "";

                //Tributa2
                if (datosCN.Any(df => df.CodigoDato == "CPD"))
                    item.AuxStr2 = "S";
                else
                    item.AuxStr2 = "N";

                //Receta
                if (datosCN.Any(df => df.CodigoDato == "R"))
                    item.Receta = "R";
                else
                    item.Receta = "MSR";
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Returns every disease shaped as a search result. Constant and NULL columns fill the
        /// fields that do not apply, and each row is tagged with code type 'PATH'.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetEnfermedades(SQLiteConnection db = null)
        {
            string provider = "EnfermedadesDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"SELECT 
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
                        ORDER BY Enfermedad
                        ";

            return db.Query<ResultadoBusquedaBoPlusApp>(sql);
        }

        /// <summary>
        /// Returns only laboratories that have at least one medicine, ordered by name. The id list
        /// comes from MedicamentosDB.db through a separate connection.
        /// </summary>
        public static IEnumerable<CodigoValor> GetLaboratorios(SQLiteConnection db = null)
        {
            string providerLaboratorios = "LaboratoriosDB.db";
            if (db == null) db = GetDB(providerLaboratorios);

            var ids = GetIdsLaboratoriosConMedicamentos().ToList();
            string sql =
                $@"SELECT 
                            Id AS [Codigo], 
                            RTRIM(Nombre)  AS [Valor]
                        FROM Laboratorios
                        WHERE Id in ({String.Join(",",ids)}) 
                        ORDER BY Nombre
                        ";

            return db.Query<CodigoValor>(sql);
        }
        /// <summary>
        /// Groups by both id and name, so an id stored under two spellings appears twice.
        /// Duplicates do not change the IN filter that uses this list.
        /// </summary>
        public static IEnumerable<int> GetIdsLaboratoriosConMedicamentos(SQLiteConnection db = null)
        {
            string providerMedicamento = "MedicamentosDB.db";
            if (db == null) db = GetDB(providerMedicamento);

            string sql =
                $@"SELECT IdLaboratorio AS [Codigo], 
                            RTRIM(Laboratorio)  AS [Valor]
                        FROM Medicamentos
                        GROUP BY IdLaboratorio,Laboratorio
                        ORDER BY IdLaboratorio
                        ";

            return db.Query<CodigoValor>(sql).Select(item => item.Codigo);
        }

        /// <summary>
        /// Lists the homogeneous groupings of one region, ordered by name. The integer region id is
        /// written straight into the SQL, and the codes are returned as strings.
        /// </summary>
        public static IEnumerable<CodigoStrValor> GetAgrupaciones(int idCCAA, SQLiteConnection db = null)
        {
            string providerAgrupaciones = "AgrupacionesDB.db";
            if (db == null) db = GetDB(providerAgrupaciones);

            string sql =
                $@"SELECT 
                            Codigo AS [Codigo], 
                            RTRIM(Nombre)  AS [Valor]
                        FROM AgrupHomo
                        WHERE IdCCAA = {idCCAA}
                        ORDER BY Nombre
                        ";

            return db.Query<CodigoStrValor>(sql);
        }
        /// <summary>
        /// Returns all pharmaceutical forms with trimmed names, ordered alphabetically.
        /// </summary>
        public static IEnumerable<CodigoValor> GetFormasFarma(SQLiteConnection db = null)
        {
            string providerFF = "FormasFarmaDB.db";
            if (db == null) db = GetDB(providerFF);

            string sql =
                $@"SELECT 
                            Id AS [Codigo], 
                            RTRIM(FormaFarmaceutica)  AS [Valor]
                        FROM FormasFarma
                        ORDER BY FormaFarmaceutica
                        ";

            return db.Query<CodigoValor>(sql);
        }
        /// <summary>
        /// Returns the activities of the given type, with the type bound as a parameter.
        /// </summary>
        public static IEnumerable<CodigoValor> GetActividades(string tipo, SQLiteConnection db = null)
        {
            string providerActividades = "ActividadesDB.db";
            if (db == null) db = GetDB(providerActividades);

            string sql =
                $@"SELECT 
                            Id AS [Codigo], 
                            RTRIM(Descripcion)  AS [Valor]
                        FROM Actividades
                        WHERE Tipo = ?
                        ORDER BY Descripcion
                        ";

            return db.Query<CodigoValor>(sql, tipo);
        }
        /// <summary>
        /// Returns all analyses with trimmed names, ordered alphabetically.
        /// </summary>
        public static IEnumerable<CodigoValor> GetAnalisis(SQLiteConnection db = null)
        {
            string provider = "AnalisisDB.db";
            if (db == null) db = GetDB(provider);

            string sql =
                $@"SELECT 
                            IdAnalisis AS [Codigo], 
                            RTRIM(Analisis)  AS [Valor]
                        FROM Analisis
                        ORDER BY Analisis
                        ";

            return db.Query<CodigoValor>(sql);
        }

        /// <summary>
        /// Builds the ATC hierarchy from the flat list, with the tree flag set to true, and then
        /// sorts the result by code. The caller's connection is passed on to the list query.
        /// </summary>
        public static IEnumerable<ArbolCodigoStrValorAux> GetGruposATC(SQLiteConnection db = null)
        {
            string provider = "GruposDB.db";
            if (db == null) db = GetDB(provider);

            return OrdenaResultadosArbolByCodigo(GetTreeFromList(GetGruposATCAsLista(db).ToList(), true).ToList());
        }
        public static IEnumerable<CodigoStrValorAux> GetGruposATCAsLista(SQLiteConnection db = null)
        {
            string provider = "GruposDB.db";
            if (db == null) db = GetDB(provider);

            // Valor is the code followed by the description. Aux carries the level and AuxStr
            // carries the trimmed parent code. ORDER BY 2 sorts on Valor, which starts with the
            // code.
            string sql =
                $@"SELECT RTRIM(Codigo) As Codigo
                            , RTRIM(Codigo) || ' ' || RTRIM(Descripcion) AS Valor
                            , Nivel AS Aux
                            , RTRIM(Padre) AS AuxStr
                            FROM GruposATC
                            ORDER BY 2
                        ";

            return db.Query<CodigoStrValorAux>(sql);
        }
    }
}
