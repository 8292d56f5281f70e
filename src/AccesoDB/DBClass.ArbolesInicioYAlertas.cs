/*
 * Builds code-keyed trees from flat lists in which each item's AuxStr holds its parent's code, and
 * runs the queries behind the start screen: medicine search by code, name or registration number,
 * and listings of alert and note documents by date range. GetTreeFromList turns items into nodes
 * with GetHojaFromItem and hangs them under parents found either by walking code prefixes or by a
 * breadth-first exact match, giving items seen before their parent one retry at the end. Medicine
 * results are then filled in place with intolerance ids, hospital and notified flags and PVL read
 * from other database files. Most query methods take an optional SQLiteConnection and open their
 * named database through GetDB when none is passed. Document date bounds start as Unix seconds and
 * are compared as yyyyMMdd strings.
 */
using BotPlusApp.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BotPlusApp.AccesoDB
{
    internal static partial class DBClass
    {
        /// <summary>
        /// Roots are items whose AuxStr is null or empty; every other item is attached under the
        /// node whose Codigo equals its AuxStr. Parents are searched only among nodes already
        /// placed, so an item listed before its parent is deferred and retried once after the main
        /// pass. An item whose parent is still not found then is dropped without error, and so are
        /// its own children if they were deferred too. codigosEncadenados selects the
        /// prefix-walking search; otherwise an exact breadth-first search is used.
        /// </summary>
        public static IEnumerable<ArbolCodigoStrValorAux> GetTreeFromList(IEnumerable<CodigoStrValorAux> lista, bool codigosEncadenados)
        {

            List<ArbolCodigoStrValorAux> tree = new List<ArbolCodigoStrValorAux>();
            // Items whose parent was not yet in the tree when they were reached; only these get
            // the final retry.
            List<CodigoStrValorAux> codigosSinEncontrarPadre = new List<CodigoStrValorAux>();
            ArbolCodigoStrValorAux hoja;
            ArbolCodigoStrValorAux padre;

            foreach (CodigoStrValorAux item in lista)
            {
                if (item.AuxStr == null || item.AuxStr == "")
                {
                    hoja = GetHojaFromItem(item);
                    tree.Add(hoja);
                }
                else
                {
                    padre = null;
                    if (codigosEncadenados)
                    {
                        // The prefix walk returns null when it reaches a childless node whose code
                        // is a prefix of AuxStr, which also sends the item to the retry list.
                        padre = EncuentraHojaPorCodigo(tree, item.AuxStr);
                    }
                    else
                    {
                        padre = EncuentraHojaPorCodigoEnAnchura(tree, item.AuxStr);
                    }

                    if (padre == null)
                    {
                        codigosSinEncontrarPadre.Add(item);
                    }
                    else
                    {
                        if (padre.hijos == null)
                        {
                            padre.hijos = new List<ArbolCodigoStrValorAux>();
                        }
                        padre.hijos.Add(GetHojaFromItem(item));
                    }
                }
            }

            // No item had an empty AuxStr, so "0" is used as the root marker instead. With an
            // empty tree every parent search returned null, so all items were deferred; clearing
            // the list keeps them from being attached twice, once here and once in the retry.
            if (tree.Count == 0)
            {
                codigosSinEncontrarPadre.Clear();
                foreach (CodigoStrValorAux item in lista)
                {
                    if (item.AuxStr == "0")
                    {
                        hoja = GetHojaFromItem(item);
                        tree.Add(hoja);
                    }
                    else
                    {
                        padre = null;
                        if (codigosEncadenados)
                        {
                            padre = EncuentraHojaPorCodigo(tree, item.AuxStr);
                        }
                        else
                        {
                            padre = EncuentraHojaPorCodigoEnAnchura(tree, item.AuxStr);
                        }

                        if (padre == null)
                        {
                            codigosSinEncontrarPadre.Add(item);
                        }
                        else
                        {
                            if (padre.hijos == null)
                            {
                                padre.hijos = new List<ArbolCodigoStrValorAux>();
                            }
                            padre.hijos.Add(GetHojaFromItem(item));
                        }
                    }
                }
            }

            // Items are retried in their original order, so a deferred item whose parent was also
            // deferred is placed only if that parent was attached earlier in this loop. With
            // codigosEncadenados, a failed prefix walk falls back to the breadth-first exact
            // match.
            foreach (CodigoStrValorAux item in codigosSinEncontrarPadre)
            {
                ArbolCodigoStrValorAux itemPadre = null;
                if (codigosEncadenados)
                {
                    itemPadre = EncuentraHojaPorCodigo(tree, item.AuxStr);
                }
                if (itemPadre == null)
                {
                    itemPadre = EncuentraHojaPorCodigoEnAnchura(tree, item.AuxStr);
                }

                if (itemPadre != null)
                {
                    if (itemPadre.hijos == null)
                    {
                        itemPadre.hijos = new List<ArbolCodigoStrValorAux>();
                    }
                    itemPadre.hijos.Add(GetHojaFromItem(item));
                }
            }

            return tree;
        }

        /// <summary>
        /// Copies Aux, AuxStr and Codigo, and drops a leading "Codigo plus space" from Valor.
        /// Example: Codigo "A01" with Valor "A01 Antiacidos" gives "Antiacidos"; Valor "A011
        /// Antiacidos" is kept whole because "A01 " is not at index 0. A null Valor throws
        /// NullReferenceException.
        /// </summary>
        public static ArbolCodigoStrValorAux GetHojaFromItem(CodigoStrValorAux item)
        {
            ArbolCodigoStrValorAux hoja = new ArbolCodigoStrValorAux();
            hoja.Aux = item.Aux;
            hoja.AuxStr = item.AuxStr;
            hoja.Codigo = item.Codigo;
            if (item.Valor.IndexOf(item.Codigo + " ") == 0)
            {
                hoja.Valor = item.Valor.Substring(item.Codigo.Length + 1);
            }
            else
            {
                hoja.Valor = item.Valor;
            }
            return hoja;
        }

        /// <summary>
        /// Searches one level at a time. Siblings are scanned in order, and an exact code match is
        /// returned. When a sibling's code is a prefix of the target, per EsDescendiente, the scan
        /// restarts inside that sibling's children; if it has none, the result is null. Only the
        /// first prefix sibling is followed, with no backtracking. Example: root "A" with child
        /// "A01" and target "A01" descends into "A" and matches "A01"; a target "A0110" under a
        /// childless "A01" returns null.
        /// </summary>
        public static ArbolCodigoStrValorAux EncuentraHojaPorCodigo(List<ArbolCodigoStrValorAux> tree, string codigo)
        {
            bool encontrado = false;
            ArbolCodigoStrValorAux padre = null;
            int i = 0;
            while (i < tree.Count && !encontrado)
            {
                //Si encuentra exacto, terminar
                if (tree[i].Codigo == codigo)
                {
                    encontrado = true;
                    padre = tree[i];
                }
                //Si es descendiente, entonces mirar sus hijos como nuevo tree
                else if (EsDescendiente(tree[i].Codigo, codigo))
                {
                    if (tree[i].hijos == null)
                    {
                        encontrado = true;
                        padre = null;
                    }
                    else
                    {
                        // Reassigning the parameter only moves this method's cursor; the caller's
                        // list is untouched.
                        tree = tree[i].hijos;
                        i = 0;
                    }
                }
                else
                {
                    i++;
                }
            }
            return padre;

        }

        /// <summary>
        /// Keeps a queue of sibling lists, starting with the top level. Each list is checked for an
        /// exact Codigo before its children's lists are queued, so the shallowest match wins, and
        /// at equal depth the one in the earlier list wins. The queued lists are copies, but they
        /// hold the same node objects, so the node returned is the one in the tree and children
        /// added to it are seen by the caller. Returns null when nothing matches or the tree is
        /// empty.
        /// </summary>
        public static ArbolCodigoStrValorAux EncuentraHojaPorCodigoEnAnchura(List<ArbolCodigoStrValorAux> tree, string codigo)
        {
            ArbolCodigoStrValorAux padre = null;

            List<List<ArbolCodigoStrValorAux>> cola = new List<List<ArbolCodigoStrValorAux>>();

            cola.Add(tree);

            while (cola.Count > 0)
            {
                List<ArbolCodigoStrValorAux> treeAux = cola[0];
                cola.RemoveAt(0);
                padre = treeAux.Find(item => item.Codigo == codigo);
                if (padre != null) break;

                foreach (ArbolCodigoStrValorAux hoja in treeAux)
                {
                    if (hoja.hijos != null) cola.Add(hoja.hijos.ToList());
                }
            }

            return padre;
        }

        /// <summary>
        /// True when hijo starts with padre, so an empty padre matches any code. The root code "0"
        /// also counts codes starting with "1", "2" or "3" as descendants: "0" against "345" is
        /// true, and against "45" is false.
        /// </summary>
        public static bool EsDescendiente(string padre, string hijo)
        {
            if (hijo.StartsWith(padre)) return true;
            if (padre == "0")
            {
                if (hijo.StartsWith("1") || hijo.StartsWith("2") || hijo.StartsWith("3")) return true;
            }
            return false;
        }

        public static IEnumerable<ArbolCodigoStrValorAux> OrdenaResultadosArbolByCodigo(IEnumerable<ArbolCodigoStrValorAux> res)
        {
            // Sorts into a new list with the default string comparer on Codigo; the input sequence
            // is not reordered.
            res = res.OrderBy(o => o.Codigo).ToList();
            return res;
        }


        /// <summary>
        /// Numeric text of 6 or 7 characters is treated as a product code, and only then are the
        /// four name searches skipped. Example: "654321" goes to the code lookup, while "12345"
        /// runs the name searches with opb. The registration number search always runs, and its
        /// rows are merged with Union, which drops duplicates by the result type's default
        /// equality. Results are sorted by NombreCompleto. The name searches are called without db.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedsBInicio(string txt, int opb = 1, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null) db = GetDB(dbName);
            int codigo;
            bool esNum = Int32.TryParse(txt, out codigo);
            List<ResultadoBusquedaBoPlusApp> aux = new List<ResultadoBusquedaBoPlusApp>();
            bool buscadoPorCodigo = false;
            if (esNum)
            {
                if (txt.Length == 6 || txt.Length == 7)
                {
                    buscadoPorCodigo = true;
                    List<int> Esps = new List<int>();
                    // A return of 0 means no matching row, and the result then stays empty apart
                    // from registration matches.
                    int espid = GetEspeunicByCodigo(codigo, db);
                    if (espid > 0)
                    {
                        Esps.Add(espid);
                        aux = GetMedsByListaIDs(Esps, db).ToList();
                    }
                }
            }
            if (!buscadoPorCodigo)
            {
                List<ResultadoBusquedaBoPlusApp> resultado1 = GetMedsByName(txt, opb).ToList();
                List<ResultadoBusquedaBoPlusApp> resultado2 = GetPAsByName(txt, opb).ToList();
                List<ResultadoBusquedaBoPlusApp> resultado3 = GetAsosByName(txt, opb).ToList();
                List<ResultadoBusquedaBoPlusApp> resultado4 = GetPatosByName(txt, opb).ToList();
                aux.AddRange(resultado1);
                aux.AddRange(resultado2);
                aux.AddRange(resultado3);
                aux.AddRange(resultado4);
            }

            List<ResultadoBusquedaBoPlusApp> resultado5 = GetMedicamentosFromNumReg(txt, db).ToList();

            aux = aux.Union(resultado5).ToList();
            aux = aux.OrderBy(o => o.NombreCompleto).ToList();
            return aux;
        }

        /// <summary>
        /// Matches a row whose Codigo equals the input, or whose Codigo with its last digit dropped
        /// equals it. When Codigo is stored as an integer, SQLite integer division does this, so
        /// input 654321 also finds stored 6543217. Returns the Id of the first row the query
        /// yields, or 0 when there is none.
        /// </summary>
        public static int GetEspeunicByCodigo(int codigo, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null) db = GetDB(dbName);

            string query = "SELECT * FROM Medicamentos WHERE Codigo = " + codigo.ToString() + " OR (Codigo/10) = " + codigo.ToString();
            ResultadoBusquedaBoPlusApp aux = db.Query<ResultadoBusquedaBoPlusApp>(query).FirstOrDefault();
            if (aux != null)
            {
                return (int)aux.Id;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Input of four or more characters becomes a prefix pattern: "1234" is sent as "1234%".
        /// Shorter input must equal the trimmed NumRegistro under LIKE rules, so any % or _ in the
        /// text acts as a wildcard. Found rows are then filled with intolerances and the hospital
        /// and notified flags.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> GetMedicamentosFromNumReg(string numReg, SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null) db = GetDB(dbName);

            string numconcat = numReg;
            if (numReg.Length >= 4) numconcat += "%";
            string query = "SELECT * FROM Medicamentos WHERE rtrim(ltrim(NumRegistro)) like ? ";

            List<ResultadoBusquedaBoPlusApp> resultado = db.Query<ResultadoBusquedaBoPlusApp>(query, numconcat);

            if (resultado != null)
            {
                resultado = RellenaIntoleranciasMed(resultado).ToList();
                resultado = RellenaAmbitoHyNotificado(resultado).ToList();
            }

            return resultado;

        }

        /// <summary>
        ///     Esta función devuelve la lista de idmedicamentos con intoleranciaas.
        /// </summary>
        public static IEnumerable<CodigoCodigo> GetListaIdsMedicamentosIntolerancias(SQLiteConnection db = null)
        {
            string dbName = "IntoleranciasDB.db";
            if (db == null) db = GetDB(dbName);

            string query = @" SELECT IdMedicamento AS CodigoX
                            , IdIntolerancia AS CodigoY
                            FROM IntoleranciasMed
            ";
            // A failing query, such as a missing table, yields an empty list, so
            // RellenaIntoleranciasMed then adds nothing.
            try
            {
                return db.Query<CodigoCodigo>(query);
            }
            catch(Exception)
            {
                return new List<CodigoCodigo>();
            }
            
        }

        /// <summary>
        ///     Esta función devuelve la lista de idpas con intoleranciaas.
        /// </summary>
        public static IEnumerable<CodigoCodigo> GetListaIdsPAsIntolerancias(SQLiteConnection db = null)
        {
            string dbName = "IntoleranciasDB.db";
            if (db == null) db = GetDB(dbName);

            string query = @" SELECT IdPA AS CodigoX
                            , IdIntolerancia AS CodigoY
                            FROM IntoleranciasPA
            ";

            // Unlike the medicine variant, query errors here reach the caller.
            return db.Query<CodigoCodigo>(query);

        }

        public static IEnumerable<ResultadoBusquedaBoPlusApp> RellenaIntoleranciasMed(IEnumerable<ResultadoBusquedaBoPlusApp> res)
        {
            // Loads every intolerance pair and keeps only those whose CodigoX is one of the result
            // ids. Each kept pair appends its CodigoY to the first result with that id, once only,
            // so a second fill of the same list adds nothing; a second result with the same id gets
            // nothing.
            foreach (CodigoCodigo intolerancia in GetListaIdsMedicamentosIntolerancias().ToList().Where(intolerancia => res.Any(item => item.Id == intolerancia.CodigoX)).ToList())
            {
                ResultadoBusquedaBoPlusApp aux = res.First(x => x.Id == intolerancia.CodigoX);

                if (aux.ListaIntolerancias == null)
                {
                    aux.ListaIntolerancias = new List<int>();
                }
                if (!aux.ListaIntolerancias.Contains(intolerancia.CodigoY))
                    aux.ListaIntolerancias.Add(intolerancia.CodigoY);
            }
            return res;
        }
        /// <summary>
        /// Same procedure as RellenaIntoleranciasMed, but matches result Ids against IdPA pairs
        /// from IntoleranciasPA.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> RellenaIntoleranciasPA(IEnumerable<ResultadoBusquedaBoPlusApp> res)
        {
            foreach (CodigoCodigo intolerancia in GetListaIdsPAsIntolerancias().ToList().Where(intolerancia => res.Any(item => item.Id == intolerancia.CodigoX)).ToList())
            {
                ResultadoBusquedaBoPlusApp aux = res.First(x => x.Id == intolerancia.CodigoX);

                if (aux.ListaIntolerancias == null)
                {
                    aux.ListaIntolerancias = new List<int>();
                }
                if (!aux.ListaIntolerancias.Contains(intolerancia.CodigoY))
                    aux.ListaIntolerancias.Add(intolerancia.CodigoY);
            }
            return res;
        }
        /// <summary>
        /// Runs two id lookups restricted to the result ids. Rows with data codes 'H' or 'EC' get
        /// AmbitoHospitalario "S" and the PVL from the medicine's general data. Rows with 'PN' get
        /// Notificado "S". The codes carry their own quotes because GetIdsMedConDF pastes them
        /// straight into an IN list.
        /// </summary>
        public static IEnumerable<ResultadoBusquedaBoPlusApp> RellenaAmbitoHyNotificado(IEnumerable<ResultadoBusquedaBoPlusApp> res)
        {
            List<int> idsconH = GetIdsMedConDF(new string[] { "'H'", "'EC'" }, (from item in res
                                                                                select (int)item.Id)
                                                ).ToList();

            List<int> idsconNotif = GetIdsMedConDF(new string[] { "'PN'" }, (from item in res
                                                                             select (int)item.Id)
                                                ).ToList();

            // An id holding both 'H' and 'EC' comes back twice, so it is processed twice and gives
            // the same values each time.
            foreach (int id in idsconH)
            {
                ResultadoBusquedaBoPlusApp med = res.First(x => x.Id == id);
                if (med != null)
                {
                    med.AmbitoHospitalario = "S";
                    // One general-data read per hospital id; PVL is left unchanged when no data is
                    // returned.
                    FichaSimpleMUH dg = GetDatosGeneralesMed(id);
                    if (dg != null)
                    {
                        med.PVL = dg.PVL;
                    }
                }
            }

            foreach (int id in idsconNotif)
            {
                ResultadoBusquedaBoPlusApp med = res.First(x => x.Id == id);
                if (med != null)
                {
                    med.Notificado = "S";
                }
            }
            
            return res;
        }

        /// <summary>
        /// Returns DatosNacionales Ids that have any of the given CodigoDato values. The dfs
        /// entries are joined verbatim, so they must already be quoted SQL literals. A null
        /// espeunics removes the Id filter. The constant 'S' Valor is discarded, and an Id matching
        /// several codes appears once per matching row.
        /// </summary>
        public static IEnumerable<int> GetIdsMedConDF(IEnumerable<string> dfs, IEnumerable<int> espeunics,
                    SQLiteConnection db = null)

        {
            string dbName = "DatosFarmaDB.db";
            if(db == null) db = GetDB(dbName);

            string query = @"SELECT DF.Id As Codigo
                    , 'S' AS Valor
                    FROM DatosNacionales DF
                    WHERE DF.CodigoDato IN (" + String.Join(",", dfs.ToArray()) + ") ";

            if(espeunics != null)
            {
                query += " AND DF.Id IN (" + String.Join(",", espeunics.ToArray()) + ") ";
            }

            return db.Query<CodigoValor>(query).ToList().Select(item => item.Codigo); 
        }

        public static IEnumerable<Documento> GetDocumentosByTipos(
            IEnumerable<int> ids,
            int numreg = 0,
            string sini = "",
            string sfin = "",
            int id = 0,
            SQLiteConnection db = null)
        {
            string dbName = "MultimediaDB.db";
            if (db == null) db = GetDB(dbName);

            if (id == 0)
            {
                List<object> parametros = new List<object>();
                string query = @"SELECT MULTIMEDIA.CODMULT AS IdDocumento,
                                MULTIMEDIA.CODTIPO AS IdTipo, 
                                RTRIM(TIPODOCU.DESCRIPC) AS Tipo,
                                MULTIMEDIA.TITULO AS Titulo,
                                MULTIMEDIA.FECCREACION AS Fecha,
                                CASE WHEN SUBSTR(UBIC_FISICA,1,8)= 'https://' THEN UBIC_FISICA ELSE @basehref || REPLACE(UBIC_FISICA, '\','/') END AS URL
                                FROM(MULTIMEDIA 
                                INNER JOIN TIPODOCU ON(MULTIMEDIA.CODTIPO= TIPODOCU.CODTIPO))
                                WHERE MULTIMEDIA.CODTIPO IN (" + string.Join(",", ids) + ") ";
                // Parameters are added in the same order as their placeholders appear in the
                // query, which positional binding requires.
                if (sini != "")
                {
                    query += " AND FECCREACION >= ? ";
                    parametros.Add(sini);
                }
                if (sfin != "")
                {
                    query += " AND FECCREACION < ? ";
                    parametros.Add(sfin);
                }
                query += @"                    ORDER BY FECCREACION DESC";

                if (numreg > 0) query += " LIMIT " + numreg.ToString();

                // basehref is inlined as a quoted literal, so it is not among the bound
                // parameters.
                query = query.Replace("@basehref", "'" + basehref + "'");

                return db.Query<Documento>(query, parametros.ToArray());
            }

            List<Documento> lista = new List<Documento>();

            // Ids below 50000 are looked up as active ingredients; all others are looked up as
            // medicines.
            if (id < 50000) //PA
            {
                foreach (int idtipodoc in ids)
                {
                    IEnumerable<DocumentosDeTipo> aux = GetDocumentosPA(id, idtipodoc, db);
                    if (aux != null)
                    {
                        foreach (DocumentosDeTipo item in aux)
                        {
                            lista.AddRange(item.Documentos);
                        }
                    }
                }
            }
            else
            {
                foreach (int idtipodoc in ids)
                {
                    IEnumerable<DocumentosDeTipo> aux = GetDocumentosMedicamento(id, idtipodoc, db);
                    if (aux != null)
                    {
                        foreach (DocumentosDeTipo item in aux)
                        {
                            lista.AddRange(item.Documentos);
                        }
                    }
                }
            }

            return lista;
        }

        /// <summary>
        /// Returns the five newest documents of the same three types that BuscaAlertasYNotas uses,
        /// with no date bounds.
        /// </summary>
        public static IEnumerable<Documento> AlertasYNotas()
        {

            return GetDocumentosByTipos(new List<int>() { 15, 30, 64 }, 5);

        }


        /// <summary>
        /// ini and fin are Unix seconds, and 0 leaves that bound open. A nonzero id switches
        /// GetDocumentosByTipos to per-item lookup, where the bounds have no effect.
        /// </summary>
        public static IEnumerable<Documento> BuscaAlertasYNotas(long ini = 0, long fin = 0, int id = 0)
        {
            List<int> tipos = new List<int>();
            tipos.Add(15);
            tipos.Add(30);
            tipos.Add(64);
            
            string sini = "";
            string sfin = "";
            // Conversion is done in UTC, so the day string follows the UTC date of the timestamp.
            if (ini > 0) sini = ToDateString(FromTimeStamp(ini));
            if (fin > 0)
            {
                //La fecha de fin, se considera hasta el dia final (el limite es exclusivo), por eso se suma un dia
                fin += 86400;
                sfin = ToDateString(FromTimeStamp(fin));
            }
            return GetDocumentosByTipos(tipos, 0, sini, sfin, id);
        }

        /// <summary>
        /// Adds ts seconds to the Unix epoch as a UTC value; ToUniversalTime leaves a UTC value
        /// unchanged, and a negative ts gives a time before the epoch.
        /// </summary>
        public static DateTime FromTimeStamp(long ts)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(ts).ToUniversalTime();
            return dtDateTime;
        }

        public static String ToDateString(DateTime dt)
        {
            // Year, month, day with zero padding, so comparing these strings as text follows date
            // order.
            return dt.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Returns one row per distinct NombreCompleto, using the highest Id in that group, with
        /// the name right-trimmed and sorted by the name column. Grouping uses the untrimmed name,
        /// so names that differ only in trailing spaces give separate rows.
        /// </summary>
        public static IEnumerable<CodigoValor> GetNombresMedsAsCodigoValor(SQLiteConnection db = null)
        {
            string dbName = "MedicamentosDB.db";
            if (db == null) db = GetDB(dbName);

            string query = @"select max(Id) AS Codigo, rtrim(nombreCompleto) As Valor from Medicamentos
                                group by NombreCompleto
	                            ORDER BY 2
            ";

            return db.Query<CodigoValor>(query);
        }

        /// <summary>
        /// Active ingredients keyed by codact and sorted by their official name.
        /// </summary>
        public static IEnumerable<CodigoValor> GetNombresPAsAsCodigoValor(SQLiteConnection db = null)
        {
            string dbName = "PActivosDB.db";
            if (db == null) db = GetDB(dbName);

            string query = @"Select codact AS CODIGO, rtrim(denofi) AS VALOR from PActivos
	                            ORDER BY DENOFI
            ";

            return db.Query<CodigoValor>(query);
        }

        /// <summary>
        /// Medicine Ids and active-ingredient codes share the Codigo field, so the source of an
        /// entry cannot be told from it. The merged list is sorted again by Valor because each part
        /// arrives sorted only on its own.
        /// </summary>
        public static IEnumerable<CodigoValor> GetNombresMedsYPAsAsCodigoValor()
        {
            List<CodigoValor> list = GetNombresMedsAsCodigoValor().ToList();
            List<CodigoValor> listpas = GetNombresPAsAsCodigoValor().ToList();

            list.AddRange(listpas);
            return list.OrderBy(m => m.Valor).ToList();
        }
    }

}
