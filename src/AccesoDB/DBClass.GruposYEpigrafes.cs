/*
 * Reads reference data from several SQLite database files and shapes it for display. Each method
 * opens its database by file name through GetDB unless the caller passes a connection. The
 * epigraph methods return rows whose Texto is only a placeholder, together with the text ids.
 * GetTextoEpigrafe then takes an epigraph code and those ids, loads the real text from that
 * epigraph's own database and formats it. The disease-relation methods read distinct disease ids
 * for a set of text ids, then fill in each name with one GetPatologia call per disease.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using SQLite;
using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        /// <summary>
        /// Returns the excipient groups of composition id from ComposicionesDB.db, with trailing
        /// spaces trimmed from Titulo; the result is an empty list, not null, when the query yields
        /// no list.
        /// </summary>
        public static IEnumerable<GrupoExcipientes> GetGruposExcipientes(int id, SQLiteConnection db = null)
        {
            string pDB = "ComposicionesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            // id is an int, so the concatenated filter can only ever hold a number.
            var quer = "select IdGrupo, Rtrim(Titulo) as Titulo from GruposExcipientes\r\n                    where GruposExcipientes.IdCompos = " + id + " ";
            var data = db.Query<GrupoExcipientes>(quer);
            if (data == null)
            {
                data = new List<GrupoExcipientes>();
            }
            return data;
        }
        /// <summary>
        /// Returns the Nombre of the ComposicionPor row with this id, or an empty string when no
        /// row matches, so callers never receive null.
        /// </summary>
        public static string GetComposicionPor(int id, SQLiteConnection db = null)
        {
            string pDB = "ComposicionesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = "select ComposicionPor.Nombre from ComposicionPor where ComposicionPor.IdComposPor = " + id + " ";
            var data = db.Query<ComposicionPor>(quer).FirstOrDefault();
            if (data != null)
            {
                return data.Nombre;
            }
            else
                return "";
        }
        /// <summary>
        /// Counts the distinct IdPrincipioActivo values across every component of every
        /// composition, keeping the first component seen for each id. Example: compositions A{1,2}
        /// and B{2,3} leave consolidados holding 1, 2 and 3, so the count is 3. A repeated id
        /// inside one composition is also counted once.
        /// </summary>
        public static int CuentaComponentesDistintos(IEnumerable<Composicion> composiciones)
        {
            List<Componente> consolidados = new List<Componente>();
            for (int i = 0; i < composiciones.ToList().Count; i++)
            {
                for (int j = 0; j < composiciones.ElementAt(i).Componentes.ToList().Count; j++)
                {
                    // Deduplication compares IdPrincipioActivo only; two components with the same
                    // id but other differing fields count as one.
                    if (!consolidados.Any(c => c.IdPrincipioActivo == composiciones.ElementAt(i).Componentes.ElementAt(j).IdPrincipioActivo))
                    {
                        consolidados.Add(composiciones.ElementAt(i).Componentes.ElementAt(j));

                    }

                }
            }
            return consolidados.Count;
        }
        /// <summary>
        /// Exact lookup of an ATC group by Codigo; cod is bound as a parameter, and the result is
        /// null when no row matches.
        /// </summary>
        public static GrupoATC GetGrupoATC(string cod, SQLiteConnection db = null)
        {
            string pDB = "GruposDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = "select *\r\n                        from GruposATC\r\n                        where Codigo =  ? ";
            return db.Query<GrupoATC>(quer, cod).FirstOrDefault();
        }

        /// <summary>
        /// Finds the group at level nivel whose Codigo is a prefix of cod, by turning each stored
        /// code into a LIKE pattern. Example: a row with Codigo "X1" and Nivel 2 matches cod "X1Y"
        /// with nivel 2, since "X1Y" LIKE "X1%". SQLite's LIKE ignores ASCII case, and a '%' or '_'
        /// inside a stored code would act as a wildcard. When several rows match, FirstOrDefault
        /// returns whichever the query yields first.
        /// </summary>
        public static GrupoATC GetGrupoATC(string cod, int nivel, SQLiteConnection db = null)
        {
            string pDB = "GruposDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = "select *\r\n                        from GruposATC\r\n                        where ? LIKE  (CODIGO || '%')\r\n                        AND Nivel = " + nivel;
            return db.Query<GrupoATC>(quer, cod).FirstOrDefault();
        }
        /// <summary>
        /// Picks the table from nivel: 1 reads GruposVTM, 2 reads GruposVMP, and any other value,
        /// including 3, reads GruposVMPP. Rows from every table are mapped onto GrupoATC, so the
        /// columns must fit that type. This mapping must stay the same as the one in
        /// GetNivelGrupoVM.
        /// </summary>
        public static GrupoATC GetGrupoVM(string cod, int nivel, SQLiteConnection db = null)
        {
            string pDB = "GruposDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string tabla = "GruposVMPP";
            if (nivel == 1)
                tabla = "GruposVTM";
            if (nivel == 2)
                tabla = "GruposVMP";
            var quer = "select *\r\n                        from " + tabla + "\r\n                        where Codigo =  ? ";
            return db.Query<GrupoATC>(quer, cod).FirstOrDefault();
        }
        /// <summary>
        /// Finds which group table holds cod by trying level 3 (GruposVMPP), then 2 (GruposVMP),
        /// then 1 (GruposVTM). It returns the first level that has a match, or 0 when none does.
        /// Example: a code present only in GruposVMP gives no row at level 3, then a row at level
        /// 2, so the method returns 2. That value passed to GetGrupoVM reads the same table.
        /// </summary>
        public static int GetNivelGrupoVM(string cod, SQLiteConnection db = null)
        {
            string pDB = "GruposDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            GrupoATC grupoatc = null;
            int nivel = 3;
            // The loop stops at the first match or after level 1 fails, so at most three queries
            // run.
            while (nivel > 0 && grupoatc == null)
            {
                string tabla = "GruposVMPP";
                if (nivel == 1)
                    tabla = "GruposVTM";
                if (nivel == 2)
                    tabla = "GruposVMP";
                var quer = "select *\r\n                            from " + tabla + "\r\n                            where Codigo =  ? ";
                grupoatc = db.Query<GrupoATC>(quer, cod).FirstOrDefault();
                if (grupoatc == null)
                {
                    // The level is lowered only on a miss, so on exit nivel is the level that
                    // matched.
                    nivel--;
                }
            }
            return nivel;
        }
        public static IEnumerable<EpigrafeTexto> GetEpigrafes(int id, SQLiteConnection db = null)
        {
            string pDB = "EpigrafesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string cargando = "Cargando texto...";
            // IdEpigrafe is the parent epigraph's code when there is one, and otherwise the
            // epigraph's own code. This is what lets sub-epigraphs be grouped under their parent.
            // Texto is the literal placeholder and not the real text; the real text is loaded
            // later with GetTextoEpigrafe using IdsTextos.
            string quer = "SELECT " +
                "CASE WHEN EPIPADRE.CODIEPIG IS NULL " +
                    "THEN EPIGRAFE.CODIEPIG " +
                    "ELSE EPIPADRE.CODIEPIG END " +
                "AS IdEpigrafe," +
                "RTRIM(EPIGRAFE.[DES]) AS Epigrafe," +
                "TextosEpi.IdTexto," +
                "'" + cargando + "' AS Texto" +
                " FROM TextosEspeci " +
                "INNER JOIN TextosEpi ON TextosEspeci.IdTexto=TextosEpi.IdTexto " +
                "INNER JOIN EPIGRAFE ON TextosEpi.IdEpigrafe = EPIGRAFE.CODIEPIG " +
                "LEFT JOIN EPIGRAFE AS EPIPADRE ON EPIGRAFE.CODIEPIGPAD = EPIPADRE.CODIEPIG " +
                "WHERE TextosEspeci.Id = " + id + " " +
                "AND NOT EPIGRAFE.CODIEPIG IN (8, 22, 51, 68)" +
                "ORDER BY EPIGRAFE.ORDENEP, TextosEspeci.Orden ";

            // The placeholder comes back as Texto on every row, and IdTexto is the text id that
            // GetTextoEpigrafe later needs.
            var data = db.Query<EpigrafeTexto>(quer);
            if (data == null)
            {
                data = new List<EpigrafeTexto>();
            }
            // Rows arrive sorted by ORDENEP and then Orden. Consecutive rows that share the same
            // top-level IdEpigrafe are merged into one entry that collects all their IdTexto
            // values. Example: rows (5,t1),(5,t2),(7,t3) give [{5,[t1,t2]},{7,[t3]}]. Merging is
            // by adjacency only, so a code that reappears after a different code starts a new
            // entry.
            List<EpigrafeTexto> epigrafes = new List<EpigrafeTexto>();
            EpigrafeTexto aux = new EpigrafeTexto();
            // The -1 sentinel makes the first row always open a new group, and the later check
            // aux.IdEpigrafe > 0 stops the sentinel from being added. A group whose code is 0 or
            // negative is never added either.
            aux.IdEpigrafe = -1;

            foreach (var ep in data)
            {
                if (ep.IdEpigrafe != aux.IdEpigrafe)
                {
                    // The group being built is added only when a different code appears, so the
                    // last one needs the flush after the loop.
                    if (aux.IdEpigrafe > 0)
                    {
                        epigrafes.Add(aux);
                    }
                    aux = new EpigrafeTexto();
                    aux.IdEpigrafe = ep.IdEpigrafe;
                    aux.Epigrafe = ep.Epigrafe;
                    aux.IdsTextos = new List<int>();
                    aux.IdsTextos.Add(ep.IdTexto);
                    // Each entry keeps the first row's Epigrafe and placeholder Texto; later rows
                    // of the same group add only their IdTexto.
                    aux.Texto = ep.Texto;
                }
                else
                {
                    aux.IdsTextos.Add(ep.IdTexto);
                }

            }
            // Adds the last open group; when there are no rows, aux is still the sentinel and
            // nothing is added.
            if (aux.IdEpigrafe > 0)
            {
                epigrafes.Add(aux);
            }

            return epigrafes;
        }
        /// <summary>
        /// Same query and grouping as GetEpigrafes(id), but it reads the texts linked to id in
        /// TextosPrinact instead of TextosEspeci.
        /// </summary>
        public static IEnumerable<EpigrafeTexto> GetEpigrafesPA(int id, SQLiteConnection db = null)
        {
            string pDB = "EpigrafesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string cargando = "Cargando texto...";
            string quer = "SELECT " +
                "CASE WHEN EPIPADRE.CODIEPIG IS NULL " +
                    "THEN EPIGRAFE.CODIEPIG " +
                    "ELSE EPIPADRE.CODIEPIG END " +
                "AS IdEpigrafe," +
                "RTRIM(EPIGRAFE.[DES]) AS Epigrafe," +
                "TextosEpi.IdTexto," +
                "'" + cargando + "' AS Texto" +
                " FROM TextosPrinact " +
                "INNER JOIN TextosEpi ON TextosPrinact.IdTexto=TextosEpi.IdTexto " +
                "INNER JOIN EPIGRAFE ON TextosEpi.IdEpigrafe = EPIGRAFE.CODIEPIG " +
                "LEFT JOIN EPIGRAFE AS EPIPADRE ON EPIGRAFE.CODIEPIGPAD = EPIPADRE.CODIEPIG " +
                "WHERE TextosPrinact.Id = " + id + " " +
                "AND NOT EPIGRAFE.CODIEPIG IN (8, 22, 51, 68)" +
                "ORDER BY EPIGRAFE.ORDENEP, TextosPrinact.Orden ";
            var data = db.Query<EpigrafeTexto>(quer);
            if (data == null)
            {
                data = new List<EpigrafeTexto>();
            }
            List<EpigrafeTexto> epigrafes = new List<EpigrafeTexto>();
            EpigrafeTexto aux = new EpigrafeTexto();
            aux.IdEpigrafe = -1;
            foreach (var ep in data)
            {
                if (ep.IdEpigrafe != aux.IdEpigrafe)
                {
                    if (aux.IdEpigrafe > 0)
                    {
                        epigrafes.Add(aux);
                    }
                    aux = new EpigrafeTexto();
                    aux.IdEpigrafe = ep.IdEpigrafe;
                    aux.Epigrafe = ep.Epigrafe;
                    aux.IdsTextos = new List<int>();
                    aux.IdsTextos.Add(ep.IdTexto);
                    aux.Texto = ep.Texto;
                }
                else
                {
                    aux.IdsTextos.Add(ep.IdTexto);
                }

            }
            if (aux.IdEpigrafe > 0)
            {
                epigrafes.Add(aux);
            }
            return epigrafes;
        }
        /// <summary>
        /// Returns one entry for epigraph code idEpi under id in TextosEspeci, with every matching
        /// IdTexto in IdsTextos, or null when there are no rows. Unlike the list methods, it
        /// matches only idEpi's own rows, not its children, and it does not exclude any code. The
        /// returned IdEpigrafe is the parent's code when idEpi has a parent.
        /// </summary>
        public static EpigrafeTexto GetEpigrafe(int id, int idEpi, SQLiteConnection db = null)
        {
            string pDB = "EpigrafesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string cargando = "Cargando texto...";
            string quer = "SELECT " +
                "CASE WHEN EPIPADRE.CODIEPIG IS NULL " +
                    "THEN EPIGRAFE.CODIEPIG " +
                    "ELSE EPIPADRE.CODIEPIG END " +
                "AS IdEpigrafe," +
                "RTRIM(EPIGRAFE.[DES]) AS Epigrafe," +
                "TextosEpi.IdTexto," +
                "'" + cargando + "' AS Texto" +
                " FROM TextosEspeci " +
                "INNER JOIN TextosEpi ON TextosEspeci.IdTexto=TextosEpi.IdTexto " +
                "INNER JOIN EPIGRAFE ON TextosEpi.IdEpigrafe = EPIGRAFE.CODIEPIG " +
                "LEFT JOIN EPIGRAFE AS EPIPADRE ON EPIGRAFE.CODIEPIGPAD = EPIPADRE.CODIEPIG " +
                "WHERE TextosEspeci.Id = " + id + " " +
                "AND EPIGRAFE.CODIEPIG = " + idEpi + " " +
                "ORDER BY EPIGRAFE.ORDENEP, TextosEspeci.Orden ";

            var data = db.Query<EpigrafeTexto>(quer);
            if (data == null)
            {
                data = new List<EpigrafeTexto>();
            }
            if (data.ToList().Count > 0)
            {
                // The first row becomes the result, and the loop appends the IdTexto of the
                // remaining rows after its own.
                var ep = data.ToList()[0];
                ep.IdsTextos = new List<int>();
                ep.IdsTextos.Add(ep.IdTexto);
                for (int i = 1; i < data.ToList().Count; i++)
                {
                    ep.IdsTextos.Add(data.ToList()[i].IdTexto);
                }
                return ep;
            }
            else
                return null;
        }
        /// <summary>
        /// TextosPrinact counterpart of GetEpigrafe: same single-entry result, or null when idEpi
        /// has no text for this id.
        /// </summary>
        public static EpigrafeTexto GetEpigrafePA(int id, int idEpi, SQLiteConnection db = null)
        {
            string pDB = "EpigrafesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string cargando = "Cargando texto...";
            string quer = "SELECT " +
                "CASE WHEN EPIPADRE.CODIEPIG IS NULL " +
                    "THEN EPIGRAFE.CODIEPIG " +
                    "ELSE EPIPADRE.CODIEPIG END " +
                "AS IdEpigrafe," +
                "RTRIM(EPIGRAFE.[DES]) AS Epigrafe," +
                "TextosEpi.IdTexto,"  +
                "'" + cargando + "' AS Texto" +
                " FROM TextosPrinact " +
                "INNER JOIN TextosEpi ON TextosPrinact.IdTexto=TextosEpi.IdTexto " +
                "INNER JOIN EPIGRAFE ON TextosEpi.IdEpigrafe = EPIGRAFE.CODIEPIG " +
                "LEFT JOIN EPIGRAFE AS EPIPADRE ON EPIGRAFE.CODIEPIGPAD = EPIPADRE.CODIEPIG " +
                "WHERE TextosPrinact.Id = " + id + " " +
                "AND EPIGRAFE.CODIEPIG = " + idEpi + " " +
                "ORDER BY EPIGRAFE.ORDENEP, TextosPrinact.Orden ";
            
            var data = db.Query<EpigrafeTexto>(quer);
            if (data == null)
            {
                data = new List<EpigrafeTexto>();
            }
            if (data.ToList().Count > 0)
            {
                var ep = data.ToList()[0];
                ep.IdsTextos = new List<int>();
                ep.IdsTextos.Add(ep.IdTexto);
                for (int i = 1; i < data.ToList().Count; i++)
                {
                    ep.IdsTextos.Add(data.ToList()[i].IdTexto);
                }
                return ep;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the entries for idEpi and its direct children under id in TextosEspeci, grouped
        /// like GetEpigrafes(id). Children take IdEpigrafe = idEpi through the parent CASE, so they
        /// merge with each other. idEpi's own rows take its parent's code when it has one, and so
        /// form a separate entry.
        /// </summary>
        public static IEnumerable<EpigrafeTexto> GetEpigrafes(int id, int idEpi, SQLiteConnection db = null)
        {
            string pDB = "EpigrafesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string cargando = "Cargando texto...";
            var quer = "SELECT " +
                "CASE WHEN EPIPADRE.CODIEPIG IS NULL " +
                    "THEN EPIGRAFE.CODIEPIG " +
                    "ELSE EPIPADRE.CODIEPIG END " +
                "AS IdEpigrafe," +
                "RTRIM(EPIGRAFE.[DES]) AS Epigrafe," +
                "TextosEspeci.IdTexto," +
                "'" + cargando + "' AS Texto" +
                " FROM TextosEspeci " +
                "INNER JOIN TextosEpi ON TextosEspeci.IdTexto=TextosEpi.IdTexto " +
                "INNER JOIN EPIGRAFE ON TextosEpi.IdEpigrafe = EPIGRAFE.CODIEPIG " +
                "LEFT JOIN EPIGRAFE AS EPIPADRE ON EPIGRAFE.CODIEPIGPAD = EPIPADRE.CODIEPIG " +
                "WHERE TextosEspeci.Id=" + id + " " +
                "AND (EPIGRAFE.CODIEPIG=" + idEpi + " OR EPIGRAFE.CODIEPIGPAD=" + idEpi + ") " +
                "ORDER BY EPIGRAFE.ORDENEP, TextosEspeci.Orden ";
            var data = db.Query<EpigrafeTexto>(quer);
            if (data == null)
            {
                data = new List<EpigrafeTexto>();
            }
            List<EpigrafeTexto> epigrafes = new List<EpigrafeTexto>();
            EpigrafeTexto aux = new EpigrafeTexto();
            aux.IdEpigrafe = -1;

            foreach (var ep in data)
            {
                if (ep.IdEpigrafe != aux.IdEpigrafe)
                {
                    if (aux.IdEpigrafe > 0)
                    {
                        epigrafes.Add(aux);
                    }
                    aux = new EpigrafeTexto();
                    aux.IdEpigrafe = ep.IdEpigrafe;
                    aux.Epigrafe = ep.Epigrafe;
                    aux.IdsTextos = new List<int>();
                    //Añade el id de los testos por si en el futuro se añaden varios por subepigrafe
                    aux.IdsTextos.Add(ep.IdTexto);
                    aux.Texto = ep.Texto;
                }
                else
                {
                    aux.IdsTextos.Add(ep.IdTexto);
                }

            }
            if (aux.IdEpigrafe > 0)
            {
                epigrafes.Add(aux);
            }

            return epigrafes;
        }
        /// <summary>
        /// TextosPrinact counterpart of GetEpigrafes(id, idEpi), with the same selection of idEpi
        /// plus its direct children and the same adjacency-based grouping.
        /// </summary>
        public static IEnumerable<EpigrafeTexto> GetEpigrafesPA(int id, int idEpi, SQLiteConnection db = null)
        {
            string pDB = "EpigrafesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            string cargando = "Cargando texto...";
            string quer = "SELECT " +
                "CASE WHEN EPIPADRE.CODIEPIG IS NULL " +
                    "THEN EPIGRAFE.CODIEPIG " +
                    "ELSE EPIPADRE.CODIEPIG END " +
                "AS IdEpigrafe," +
                "RTRIM(EPIGRAFE.[DES]) AS Epigrafe," +
                "TextosPrinact.IdTexto," +
                "'" + cargando + "' AS Texto" +
                " FROM TextosPrinact " +
                "INNER JOIN TextosEpi ON TextosPrinact.IdTexto=TextosEpi.IdTexto " +
                "INNER JOIN EPIGRAFE ON TextosEpi.IdEpigrafe = EPIGRAFE.CODIEPIG " +
                "LEFT JOIN EPIGRAFE AS EPIPADRE ON EPIGRAFE.CODIEPIGPAD = EPIPADRE.CODIEPIG " +
                "WHERE TextosPrinact.Id = " + id + " " +
                "AND (EPIGRAFE.CODIEPIG = " + idEpi + " OR EPIGRAFE.CODIEPIGPAD = " + idEpi + ") " +
                "ORDER BY EPIGRAFE.ORDENEP, TextosPrinact.Orden ";
            var data = db.Query<EpigrafeTexto>(quer);
            if (data == null)
            {
                data = new List<EpigrafeTexto>();
            }
            List<EpigrafeTexto> epigrafes = new List<EpigrafeTexto>();
            EpigrafeTexto aux = new EpigrafeTexto();
            aux.IdEpigrafe = -1;

            foreach (EpigrafeTexto ep in data)
            {
                if (ep.IdEpigrafe != aux.IdEpigrafe)
                {
                    if (aux.IdEpigrafe > 0)
                    {
                        epigrafes.Add(aux);
                    }
                    aux = new EpigrafeTexto();
                    aux.IdEpigrafe = ep.IdEpigrafe;
                    aux.Epigrafe = ep.Epigrafe;
                    aux.IdsTextos = new List<int>();
                    //Añade el id de los testos por si en el futuro se añaden varios por subepigrafe
                    aux.IdsTextos.Add(ep.IdTexto);
                    aux.Texto = ep.Texto;
                }
                else
                {
                    aux.IdsTextos.Add(ep.IdTexto);
                }

            }
            if (aux.IdEpigrafe > 0)
            {
                epigrafes.Add(aux);
            }
            return epigrafes;
        }

        /// <summary>
        /// Builds one display string from the texts in ids. idEpigrafe selects both the file and
        /// the table: 12 opens Textos12DB.db and reads TextosEpi12. This method always opens its
        /// own connection. Ids with no row are skipped. The first text is added as it is, and each
        /// later one follows a blank line, plus a ####subtitle#### line when its subtitle is not
        /// empty.
        /// </summary>
        public static string GetTextoEpigrafe(int idEpigrafe, IEnumerable<int> ids)
        {
            SQLiteConnection db = GetDB("Textos" + idEpigrafe + "DB.db");
            var tbTextosEpi = "TextosEpi" + idEpigrafe;
            string resultado = "";
            foreach (var id in ids)
            {
                var quer = "select TextosEpi.Texto, Subtitulo \r\n" +
                         "                        from " + tbTextosEpi + " as textosepi \r\n" +
                         "                        left join SubtitulosTextos on SubtitulosTextos.IdTexto = textosEpi.IdTexto\r\n" +
                         "                        where textosEpi.IdTexto = " + id;
                var data = db.Query<TrozoTexto>(quer).FirstOrDefault();
                if (data != null)
                {
                    if (resultado != "")
                    {
                        if (data.Subtitulo != null && data.Subtitulo != "")
                        {
                            resultado += "\n\n####" + data.Subtitulo + "####\n\n" + data.Texto;
                        }
                        else
                        {
                            resultado += "\n\n" + data.Texto;
                        }
                    }
                    else
                    {
                        resultado = data.Texto;
                    }
                }
            }
            // Normalizes line breaks and then encodes them. Quotes become apostrophes, every break
            // becomes CRLF, each CRLF is doubled, runs are collapsed and each CRLF becomes the
            // marker #@#@#@#. Example: "a\nb" ends as "a" + two markers + "b", and "a\n\nb" also
            // ends with two markers, because the four CRLFs collapse to two.
            resultado = resultado.Replace("\"", "'");
            // CRLF must be reduced to CR before LF is turned into CR, or one Windows break would
            // count as two.
            resultado = resultado.Replace("\r\n", "\r");
            resultado = resultado.Replace("\n", "\r");
            resultado = resultado.Replace("\r", "\r\n");
            resultado = resultado.Replace("\r\n", "\r\n\r\n");
            resultado = resultado.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
            resultado = resultado.Replace("\r\n\r\n\r\n", "\r\n\r\n");
            resultado = resultado.Replace("\r\n", "#@#@#@#");
            return resultado;
        }

        public static IEnumerable<Patologia> GetIndicaciones(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            String pDB = "EnfermedadesRelDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            // The ids are joined into the IN list, so [4,9] becomes "in(4,9)". The Enfermedad
            // column starts empty and is filled from EnfermedadesDB.db in the loop below.
            var quer = @"select distinct IdEnfermedad AS Id, '' As Enfermedad from Indicado where idtexto in(" + String.Join(",", ids.ToArray()) + ") ";
            var data = db.Query<Patologia>(quer);
            if (data == null)
            {
                data = new List<Patologia>();
            }
            foreach (Patologia p in data)
            {
                // GetPatologia gets no connection here, so it opens EnfermedadesDB.db itself; the
                // db above serves only EnfermedadesRelDB.db.
                Patologia pNombre = GetPatologia(p.Id);
                p.Enfermedad = pNombre.Enfermedad;
            }
            return data;
        }

        /// <summary>
        /// Same as GetIndicaciones but reads the Contraindicado table: distinct disease ids for the
        /// given text ids, each named through GetPatologia.
        /// </summary>
        public static IEnumerable<Patologia> GetContraindicaciones(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            String pDB = "EnfermedadesRelDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = @"select distinct IdEnfermedad AS Id, '' As Enfermedad from Contraindicado where idtexto in(" + String.Join(",", ids.ToArray()) + ") ";
            var data = db.Query<Patologia>(quer);
            if (data == null)
            {
                data = new List<Patologia>();
            }
            foreach (Patologia p in data)
            {
                Patologia pNombre = GetPatologia(p.Id);
                p.Enfermedad = pNombre.Enfermedad;
            }
            return data;
        }

        /// <summary>
        /// Same pattern over the Precaucion table: distinct disease ids for the text ids, with
        /// names filled one query per disease.
        /// </summary>
        public static IEnumerable<Patologia> GetPrecauciones(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            String pDB = "EnfermedadesRelDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = @"select distinct IdEnfermedad AS Id, '' As Enfermedad from Precaucion where idtexto in(" + String.Join(",", ids.ToArray()) + ") ";
            var data = db.Query<Patologia>(quer);
            if (data == null)
            {
                data = new List<Patologia>();
            }
            foreach (Patologia p in data)
            {
                Patologia pNombre = GetPatologia(p.Id);
                p.Enfermedad = pNombre.Enfermedad;
            }
            return data;
        }

        /// <summary>
        /// Same pattern over the RAdversa table, returning the distinct diseases linked to the
        /// given text ids with their names filled in.
        /// </summary>
        public static IEnumerable<Patologia> GetRAdversas(IEnumerable<int> ids, SQLiteConnection db = null)
        {
            String pDB = "EnfermedadesRelDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = @"select distinct IdEnfermedad AS Id, '' As Enfermedad from RAdversa where idtexto in(" + String.Join(",", ids.ToArray()) + ") ";
            var data = db.Query<Patologia>(quer);
            if (data == null)
            {
                data = new List<Patologia>();
            }
            foreach (Patologia p in data)
            {
                Patologia pNombre = GetPatologia(p.Id);
                p.Enfermedad = pNombre.Enfermedad;
            }
            return data;
        }
        /// <summary>
        /// Returns the full Enfermedades row for id, or null when none exists.
        /// </summary>
        public static Patologia GetPatologia(int id, SQLiteConnection db = null)
        {
            String pDB = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = @"select * from Enfermedades where idEnfermedad = " + id + " ";
            return db.Query<Patologia>(quer).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetPatologia, this reads Enfermedad straight off the first row, so it needs a row
        /// for id to exist in Enfermedades.
        /// </summary>
        public static string GetNombreEnfermedad(int id, SQLiteConnection db = null)
        {
            String pDB = "EnfermedadesDB.db";
            if (db == null)
            {
                db = GetDB(pDB);
            }
            var quer = @"select * from Enfermedades where IdEnfermedad = " + id;
            return db.Query<Patologia>(quer).FirstOrDefault().Enfermedad;
        }
    }
}
