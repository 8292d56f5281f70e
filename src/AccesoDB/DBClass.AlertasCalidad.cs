/*
 * Finds medicines that have active quality alerts. A query on the alerts database returns product
 * codes, filtered optionally by alert date range and batch text. Those codes are narrowed by
 * active ingredient when one is given, and then used to load medicine rows from the medicines
 * database. The loaded rows are then enriched with more data.
 */
using System.Collections.Generic;
using System.Linq;
using BotPlusApp.Models;
using SQLite;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        public static IEnumerable<int> GetEspeunicsConAlertasCalidad(string txtLote, string fini = "", string ffin = "", SQLiteConnection? db = null)
        {
            string dbpath = "AlertasCalidadDB.db";
            if (db is null) db = GetDB(dbpath);
            string sql = " SELECT ESPEALERTA.ESPEUNIC As Codigo, ALERTASFARMA.NALERTA AS Valor\r\n                FROM ESPEALERTA\r\n                INNER JOIN ALERTASFARMA ON ALERTASFARMA.IDALERTA = ESPEALERTA.IDALERTA\r\n                LEFT JOIN LOTESALERTA ON ALERTASFARMA.IDALERTA = LOTESALERTA.IDALERTA AND LOTESALERTA.ESPEUNIC = ESPEALERTA.ESPEUNIC\r\n                WHERE(LOTESALERTA.FECHA > replace(date(),'-','') OR LOTESALERTA.FECHA IS NULL OR ESPEALERTA.TODOS = 1)\r\n            ";
            var args = new List<object>();
            if (fini != "") { sql += " AND ALERTASFARMA.FECALERTA>=? "; args.Add(fini); }
            if (ffin != "") { sql += " AND ALERTASFARMA.FECALERTA<=? "; args.Add(ffin); }
            if (txtLote != "") { sql += " AND (NLOTE LIKE '%' || ? || '%' OR ESPEALERTA.TODOS=1) "; args.Add(txtLote); }
            // There is no DISTINCT, so a product listed under several alerts or batches comes back
            // once per row.
            return (db.Query<CodigoValor>(sql, args.ToArray())).ToList().Select(item => item.Codigo).ToList();
        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsConAlertasCalidad(string txt, string txtLote, int idLab, int idPA, long ini, long fin)
        {
            string fini = "";
            string ffin = "";
            if (ini > 0)
                fini = ToDateString(FromTimeStamp(ini));
            // Adding 86399 seconds (a day less one second) before converting lets the end date
            // include alerts dated on that day.
            if (fin > 0) { fin = fin + 86399; ffin = ToDateString(FromTimeStamp(fin)); }
            var _Specialities = GetEspeunicsConAlertasCalidad(txtLote, fini, ffin).ToList();
            List<ResultadoBusquedaBoPlusApp> medicines;
            if (idPA > 0)
            {
                var _Specialities2 = GetIdsMedConPA(idPA).ToList();
                // Intersect keeps only codes also linked to the active ingredient and drops
                // repeated codes.
                _Specialities = _Specialities.Intersect(_Specialities2).ToList();
            }
            if (_Specialities.Count > 0)
            {
                var _medDB = GetDB("MedicamentosDB.db");
                var args = new List<object>();
                // The codes are ints, so they are joined straight into the IN list, while the name
                // text goes in as a parameter.
                string sql = $"SELECT * FROM MEDICAMENTOS WHERE id in ({string.Join(",", _Specialities)}) ";
                if (txt != "")
                {
                    sql += " and NOMBRECOMPLETO like '%' || ? || '%' ";
                    args.Add(txt);
                }
                if (idLab > 0)
                    sql += $" and IdLaboratorio = {idLab}  ";
                sql += $" ORDER BY NombreCompleto ";
                medicines = _medDB.Query<ResultadoBusquedaBoPlusApp>(sql, args.ToArray()).ToList();
                if (medicines is not null)
                {
                    // Both enrichment steps run on the list already sorted by name.
                    medicines = RellenaIntoleranciasMed(medicines).ToList();
                    medicines = RellenaAmbitoHyNotificado(medicines).ToList();
                }
            }
            else
                medicines = new List<ResultadoBusquedaBoPlusApp>() { };
            return medicines;
        }
    }
}
