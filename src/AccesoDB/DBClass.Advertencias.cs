/*
 * Reads medication, active-ingredient and pharmacogenetic data from several SQLite files and
 * shapes it into display objects. Each method opens its own file through GetDB unless it is given
 * a connection. The warning readers first load the warning types for an id, then fill each type's
 * messages through a second query. They then move or clear pictogram URLs so that a picture shown
 * on the type is not repeated on its messages. The extreme-precaution reader also merges text rows
 * by heading into one normalized string per heading. The interference readers build on the
 * component-list queries.
 */
using BotPlusApp.Models;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace BotPlusApp.AccesoDB
{
    internal static partial class DBClass
    {
        /// <summary>
        /// Returns the warning types of a medication except the three type ids in the exclusion
        /// list, ordered by Orden, each with its messages attached. sqlite-net's Query returns a
        /// List, so the changes made to each item in the loop stay on the objects that are
        /// returned.
        /// </summary>
        public static IEnumerable<MensajesDeTipo> GetAdvertenciasMedicamento(int id, SQLiteConnection db = null)
        {
            // When a connection is given it is reused for the nested message queries below.
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query = @"select distinct TiposAdvertencias.IdTipo, Tipo, Orden
                        ,case when not TiposAdvertencias.Archivo is null then './Pictogramas/' || TiposAdvertencias.Archivo else null end as URLPictograma
                        from tiposadvertencias 
                        inner join Advertencias on TiposAdvertencias.IdTipo = Advertencias.IdTipo
                        inner join AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where not TiposAdvertencias.IdTipo in (119,144,153)
                        and AdvertenciasMed.Id = " + id.ToString() + @" 
                        order by TiposAdvertencias.Orden";
            // The 'distinct' keeps one row per type even when several of the medication's messages
            // belong to it; URLPictograma becomes a relative path under ./Pictogramas/, or null
            // when the type has no file.
            IEnumerable<MensajesDeTipo> datos = db.Query<MensajesDeTipo>(query);
            if (datos == null)
                datos = new List<MensajesDeTipo>();
            foreach (MensajesDeTipo item in datos)
            {
                // Obtenemos los mensajes 
                item.Mensajes = GetMensajesAdvertenciasMedicamento(id, item.IdTipo, db);
                if (item.Mensajes != null)
                {
                    // Si para esta opcion de advertencias hay un unico mensaje, su pictograma pasa al tipo cuando el tipo no tiene pictograma o el mensaje si lo tiene
                    if (item.Mensajes.ToList().Count == 1)
                    {
                        // If the type has a picture and the single message has none, the type
                        // keeps its own picture. In every other case the message's URL, null or
                        // not, replaces the type's URL.
                        if ((item.URLPictograma == null) || (item.Mensajes.ToArray()[0].URLPictograma != null))
                        {
                            item.URLPictograma = item.Mensajes.ToArray()[0].URLPictograma;
                            item.Mensajes.ToArray()[0].URLPictograma = null;
                        }
                    }
                    // Eliminamos los pictos de los mensajes cuya URL es igual a la del tipo
                    foreach (var mensa in item.Mensajes)
                    {
                        // Example: the type has ./Pictogramas/a.png and its messages have a.png
                        // and b.png; only the first message loses its URL. When the type URL is
                        // null, messages that already have null are unaffected.
                        if (mensa.URLPictograma == item.URLPictograma)
                        {
                            mensa.URLPictograma = null;
                        }
                    }
                }
            }
            return datos;
        }

        /// <summary>
        /// Same as GetAdvertenciasMedicamento but for an active ingredient, read from the
        /// AdvertenciasPA table under the alias AdvertenciasMed. With tip 0 every type except the
        /// excluded three is returned; with any other value only that single type is returned, even
        /// one of the three.
        /// </summary>
        public static IEnumerable<MensajesDeTipo> GetAdvertenciasPA(int id, int tip = 0, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query= @"select distinct TiposAdvertencias.IdTipo, Tipo, Orden
                        ,case when not TiposAdvertencias.Archivo is null then './Pictogramas/' || TiposAdvertencias.Archivo else null end as URLPictograma
                        from tiposadvertencias 
                        inner join Advertencias on TiposAdvertencias.IdTipo = Advertencias.IdTipo
                        inner join AdvertenciasPA as AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje ";

            // The WHERE clause is built in two parts, so the 'and' appended afterwards always
            // follows one of these two conditions.
            if(tip == 0)
            {
                query += @"            where not TiposAdvertencias.IdTipo in (119,144,153) ";
            }
            else
            {
                query += @"            where TiposAdvertencias.IdTipo = " + tip.ToString() + @" ";
            }
            query += @"            and AdvertenciasMed.Id = " + id.ToString() + @" 
                        order by TiposAdvertencias.Orden";
            IEnumerable<MensajesDeTipo> datos = db.Query<MensajesDeTipo>(query);
            if (datos == null)
                datos = new List<MensajesDeTipo>();
            foreach (MensajesDeTipo item in datos)
            {
                // Obtenemos los mensajes 
                item.Mensajes = GetMensajesAdvertenciasPA(id, item.IdTipo, db);
                if (item.Mensajes != null)
                {
                    // Si para esta opcion de advertencias hay un unico mensaje y no tiene pictograma el tipo, lo desplazamos al tipo
                    if (item.Mensajes.ToList().Count ==1)
                    {
                        // Unlike the medication version, a type that already has a pictogram keeps
                        // it even when its only message has a different one.
                        if ((item.URLPictograma == null) )
                        {
                            item.URLPictograma = item.Mensajes.ToArray()[0].URLPictograma;
                            item.Mensajes.ToArray()[0].URLPictograma = null;
                        }
                    }
                    // Eliminamos los pictos de los mensajes cuya URL es igual a la del tipo
                    foreach (var mensa in item.Mensajes)
                    {
                        if (mensa.URLPictograma == item.URLPictograma)
                        {
                            mensa.URLPictograma = null;
                        }
                    }
                }
            }
            return datos;
        }

        /// <summary>
        /// Multi-ingredient form of GetAdvertenciasPA: the ids are joined with commas into an IN
        /// list, so {12, 45} becomes IN(12,45). Types linked to any of the ingredients are returned
        /// once each.
        /// </summary>
        public static IEnumerable<MensajesDeTipo> GetAdvertenciasPAs(IEnumerable<int> ids, int tip = 0, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query = @"select distinct TiposAdvertencias.IdTipo, Tipo, Orden
                        ,case when not TiposAdvertencias.Archivo is null then './Pictogramas/' || TiposAdvertencias.Archivo else null end as URLPictograma
                        from tiposadvertencias 
                        inner join Advertencias on TiposAdvertencias.IdTipo = Advertencias.IdTipo
                        inner join AdvertenciasPA as AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje ";

            if (tip == 0)
            {
                query += @"            where not TiposAdvertencias.IdTipo in (119,144,153) ";
            }
            else
            {
                query += @"            where TiposAdvertencias.IdTipo = " + tip.ToString() + @" ";
            }
            query += @"   and AdvertenciasMed.Id IN(" + string.Join(",", ids) + @") 
                        order by TiposAdvertencias.Orden";
            IEnumerable<MensajesDeTipo> datos = db.Query<MensajesDeTipo>(query);
            if (datos == null)
                datos = new List<MensajesDeTipo>();
            foreach (MensajesDeTipo item in datos)
            {
                // Obtenemos los mensajes 
                item.Mensajes = GetMensajesAdvertenciasPAs(ids, item.IdTipo, db);
                if (item.Mensajes != null)
                {
                    // For these two type ids only the messages with the highest IdMensaje are
                    // kept. With messages 10, 25 and 17, only 25 remains. Any other message
                    // sharing that id would also remain.
                    if(item.IdTipo == 102 || item.IdTipo == 103)
                    {
                        // Extraemos el maximo mensaje y usamos solo ese
                        var maxmensa = item.Mensajes.MaxBy(x => x.IdMensaje);
                        // ToList turns the filtered sequence into a List, so the pictogram changes
                        // below act on stored objects and not on a re-run query.
                        item.Mensajes = item.Mensajes.Where(x => x.IdMensaje == maxmensa.IdMensaje).ToList();
                    }
                    // Si para esta opcion de advertencias hay un unico mensaje y no tiene pictograma el tipo, lo desplazamos al tipo
                    if (item.Mensajes.ToList().Count == 1)
                    {
                        if ((item.URLPictograma == null))
                        {
                            item.URLPictograma = item.Mensajes.ToArray()[0].URLPictograma;
                            item.Mensajes.ToArray()[0].URLPictograma = null;
                        }
                    }
                    // Eliminamos los pictos de los mensajes cuya URL es igual a la del tipo
                    foreach (var mensa in item.Mensajes)
                    {
                        if (mensa.URLPictograma == item.URLPictograma)
                        {
                            mensa.URLPictograma = null;
                        }
                    }
                }
            }
            return datos;
        }

        /// <summary>
        /// Returns the messages of a medication, optionally limited to one type. Any idTipo of zero
        /// or less adds no type filter.
        /// </summary>
        public static IEnumerable<MensajesConPicto> GetMensajesAdvertenciasMedicamento(int id, int idTipo = 0, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query = @"select Advertencias.IdMensaje, Advertencias.Mensaje
                        ,case when not Advertencias.Archivo is null then './Pictogramas/' || Advertencias.Archivo else null end as URLPictograma
                        from Advertencias 
                        inner join AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where AdvertenciasMed.Id = " + id.ToString();
            if (idTipo > 0)
            {
                query += @" and Advertencias.IdTipo=" + idTipo.ToString();
            }

            // The result is held as a List so that FindIndex and RemoveAt can be used on it.
            List<MensajesConPicto> datos = db.Query<MensajesConPicto>(query);

            if (idTipo == 0 || idTipo == 158) // Para eliminar duplicados Alimentacion y Bebidas
            {
                // Message 2056 is removed only when message 3316 is also present. FindIndex gives
                // the first match, so only one copy of 2056 is removed.
                var itemASO = datos.FindIndex(adv => adv.IdMensaje == 3316);
                if (itemASO >= 0)
                {
                    var itemOtros = datos.FindIndex(adv => adv.IdMensaje == 2056);
                    if (itemOtros >= 0)
                    {
                        datos.RemoveAt(itemOtros);
                    }
                }
            }

            return datos;
        }

        /// <summary>
        /// Active-ingredient counterpart of GetMensajesAdvertenciasMedicamento, without the
        /// duplicate-removal step; an idTipo of zero or less returns the messages of every type.
        /// </summary>
        public static IEnumerable<MensajesConPicto> GetMensajesAdvertenciasPA(int id, int idTipo = 0, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query = @"select Advertencias.IdMensaje, Advertencias.Mensaje
                        ,case when not Advertencias.Archivo is null then './Pictogramas/' || Advertencias.Archivo else null end as URLPictograma
                        from Advertencias 
                        inner join AdvertenciasPA as AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where AdvertenciasMed.Id = " + id.ToString();

            if (idTipo > 0)
            {
                query += @" and Advertencias.IdTipo=" + idTipo.ToString();
            }
            
            return db.Query<MensajesConPicto>(query);
        }

        /// <summary>
        /// Returns the messages linked to any of the given active ingredients.
        /// </summary>
        public static IEnumerable<MensajesConPicto> GetMensajesAdvertenciasPAs(IEnumerable<int> ids, int idTipo, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query = @"select Advertencias.IdMensaje, Advertencias.Mensaje
                        ,case when not Advertencias.Archivo is null then './Pictogramas/' || Advertencias.Archivo else null end as URLPictograma
                        from Advertencias 
                        inner join AdvertenciasPA as AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where AdvertenciasMed.Id IN (" + string.Join(",", ids) + @") ";

            if (idTipo > 0)
            {
                query += @" and Advertencias.IdTipo=" + idTipo.ToString();
            }
            // Grouping on the message columns turns a message linked to several of the ids into
            // one row. If ids 1 and 2 both link to message 7, message 7 is returned once.
            query += @"    GROUP BY Advertencias.IdMensaje, Advertencias.Mensaje, Advertencias.Archivo ";

            return db.Query<MensajesConPicto>(query);
        }

        /// <summary>
        /// Returns only the three type ids that GetAdvertenciasMedicamento leaves out, with the
        /// same shape and ordering.
        /// </summary>
        public static IEnumerable<MensajesDeTipo> GetAdvertenciasConservacionMedicamento(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AdvertenciasDB.db");
            string query = @"select distinct TiposAdvertencias.IdTipo, Tipo, Orden
                        ,case when not TiposAdvertencias.Archivo is null then './Pictogramas/' || TiposAdvertencias.Archivo else null end as URLPictograma
                        from tiposadvertencias 
                        inner join Advertencias on TiposAdvertencias.IdTipo = Advertencias.IdTipo
                        inner join AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where TiposAdvertencias.IdTipo in (119,144,153)
                        and AdvertenciasMed.Id = " + id.ToString() + @" 
                        order by TiposAdvertencias.Orden";
            IEnumerable<MensajesDeTipo> datos = db.Query<MensajesDeTipo>(query);
            if (datos == null)
                datos = new List<MensajesDeTipo>();
            foreach (MensajesDeTipo item in datos)
            {
                // Obtenemos los mensajes 
                query = @"select Advertencias.IdMensaje, Advertencias.Mensaje
                        ,case when not Advertencias.Archivo is null then './Pictogramas/' || Advertencias.Archivo else null end as URLPictograma
                        from Advertencias 
                        inner join AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where AdvertenciasMed.Id = " + id.ToString() + @"
                        and Advertencias.IdTipo=" + item.IdTipo.ToString();
                item.Mensajes = db.Query<MensajesConPicto>(query);

                if (item.Mensajes != null)
                {
                    // Si para esta opcion de advertencias hay un unico mensaje y no tiene pictograma el tipo, lo desplazamos al tipo
                    if (item.Mensajes.ToList().Count == 1)
                    {
                        // As in the active-ingredient versions, the single message's pictogram
                        // moves up only when the type has none of its own.
                        if ((item.URLPictograma == null))
                        {
                            item.URLPictograma = item.Mensajes.ToArray()[0].URLPictograma;
                            item.Mensajes.ToArray()[0].URLPictograma = null;
                        }
                    }
                    // Eliminamos los pictos de los mensajes cuya URL es igual a la del tipo
                    foreach (var mensa in item.Mensajes)
                    {
                        if (mensa.URLPictograma == item.URLPictograma)
                        {
                            mensa.URLPictograma = null;
                        }
                    }
                }
            }
            return datos;
        }

        /// <summary>
        /// Reads the extreme-precaution data of a medication from PExtremaDB.db. It returns an
        /// InfoMedicamento with one warning group built in code and a list of texts merged by
        /// heading.
        /// </summary>
        public static InfoMedicamento GetPExtremaMedicamento(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("PExtremaDB.db");
            string query = @"select Advertencias.IdMensaje, Advertencias.Mensaje
                        ,case when not Advertencias.Archivo is null then './Pictogramas/' || Advertencias.Archivo else null end as URLPictograma
                        from PrecaucionExtrema as Advertencias  
                        inner join PrecaucionExtremaMed as AdvertenciasMed on AdvertenciasMed.IdMensaje = Advertencias.IdMensaje
                        where AdvertenciasMed.Id = " + id.ToString();
            IEnumerable<MensajesConPicto> datos = db.Query<MensajesConPicto>(query);
            MensajesDeTipo mensajesDeTipo = null;
            // Query returns a List, so the group with fixed IdTipo, title and Orden is built even
            // when there are no rows. Its Mensajes is then empty.
            if (datos != null)
            {
                mensajesDeTipo = new MensajesDeTipo();
                mensajesDeTipo.IdTipo = 151;
                mensajesDeTipo.Tipo = "Precaución extrema de uso";
                mensajesDeTipo.Orden = 42;
                mensajesDeTipo.Mensajes = datos;
            }

            // Rows are ordered by IdEpigrafe and then by their Orden, so all rows under one
            // heading are adjacent, which the merge loop below depends on. The heading label is
            // 'Mensaje' for IdEpigrafe 51 and 'Información detallada' for any other.
            query = @"SELECT 
                    TextosEpi.IdEpigrafe,
                    CASE WHEN TextosEpi.IdEpigrafe = 51 THEN 'Mensaje' ELSE 'Información detallada' END AS Epigrafe,
                    TextosEpi.IdTexto,
                    TextosEpi.Texto
                    FROM TextosExtremaEspeci AS TextosEspeci
                    INNER JOIN TextosExtrema AS TextosEpi ON TextosEspeci.IdTexto=TextosEpi.IdTexto
                    WHERE TextosEspeci.Id =  " + id.ToString() + @"
                    ORDER BY TextosEpi.IdEpigrafe, TextosEspeci.Orden ";
            IEnumerable<EpigrafeTexto> datos2 = db.Query<EpigrafeTexto>(query);
            List<EpigrafeTexto> eptlist = null;
            // When there are no text rows, eptlist stays null and Textos is returned as null.
            if (datos2 != null && datos2.Count() >0)
            {
                eptlist = new List<EpigrafeTexto>();
                EpigrafeTexto ept = new EpigrafeTexto();
                ept.IdEpigrafe = datos2.ToList()[0].IdEpigrafe;
                ept.Epigrafe = datos2.ToList()[0].Epigrafe;
                ept.Texto = datos2.ToList()[0].Texto;
                // Walks the rows from the second one, adding each row's text to the current entry
                // until IdEpigrafe changes. At that point the finished entry is normalized and
                // stored, and a new entry begins.
                for (int i = 1; i < datos2.Count(); i++)
                {
                    if (datos2.ToList()[i].IdEpigrafe != ept.IdEpigrafe)
                    {
                        // Double quotes become single quotes. Every line break style is turned
                        // into CRLF and then each break is doubled. Runs of four and then three
                        // CRLFs are cut down, and each remaining CRLF becomes the token #@#@#@#.
                        // Example: "a\nb" and "a\n\nb" both end as "a#@#@#@##@#@#@#b".
                        ept.Texto = ept.Texto.Replace("\"", "'");
                        ept.Texto = ept.Texto.Replace("\r\n", "\r");
                        ept.Texto = ept.Texto.Replace("\n", "\r");
                        ept.Texto = ept.Texto.Replace("\r", "\r\n");
                        ept.Texto = ept.Texto.Replace("\r\n", "\r\n\r\n");
                        ept.Texto = ept.Texto.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
                        ept.Texto = ept.Texto.Replace("\r\n\r\n\r\n", "\r\n\r\n");
                        ept.Texto = ept.Texto.Replace("\r\n", "#@#@#@#");
                        eptlist.Add(ept);
                        ept = new EpigrafeTexto();
                        ept.IdEpigrafe = datos2.ToList()[i].IdEpigrafe;
                        ept.Epigrafe = datos2.ToList()[i].Epigrafe;
                        ept.Texto = datos2.ToList()[i].Texto;
                    }
                    else
                    {
                        if(datos2.ToList()[i].Epigrafe != ept.Epigrafe)
                        {
                            // A different label under the same IdEpigrafe is inserted as a heading
                            // wrapped in #### markers before its text.
                            ept.Texto += "\n\n####" + datos2.ToList()[i].Epigrafe + "####\n\n" + datos2.ToList()[i].Texto;
                        }
                        else
                        {
                            ept.Texto += "\n\n" + datos2.ToList()[i].Texto;
                        }
                    }
                }
                // The last entry is never closed inside the loop, so it gets the same
                // normalization here before being added.
                ept.Texto = ept.Texto.Replace("\"", "'");
                ept.Texto = ept.Texto.Replace("\r\n", "\r");
                ept.Texto = ept.Texto.Replace("\n", "\r");
                ept.Texto = ept.Texto.Replace("\r", "\r\n");
                ept.Texto = ept.Texto.Replace("\r\n", "\r\n\r\n");
                ept.Texto = ept.Texto.Replace("\r\n\r\n\r\n\r\n", "\r\n\r\n");
                ept.Texto = ept.Texto.Replace("\r\n\r\n\r\n", "\r\n\r\n");
                ept.Texto = ept.Texto.Replace("\r\n", "#@#@#@#");
                eptlist.Add(ept);
            }

            // Advertencias is created as a List so the single group can be added through the cast
            // on the next line.
            InfoMedicamento retorno = new InfoMedicamento { Advertencias = new List<MensajesDeTipo>() };
            ((List<MensajesDeTipo>)retorno.Advertencias).Add(mensajesDeTipo);
            retorno.Textos = eptlist;
            return retorno;
        }

        /// <summary>
        /// Returns each active ingredient found in any composition of the medication, one row per
        /// ingredient because of the GROUP BY. The names have trailing spaces trimmed.
        /// </summary>
        public static IEnumerable<CodigoValor> GetListaComponentes(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("ComposicionesDB.db");
            string query = @"Select PAsCompos.IdPA As Codigo
                    , Rtrim(PAsCompos.PA) As Valor
                    from Componentes 
                    inner join PAsCompos on Componentes.IdPA = PAsCompos.IdPA
                    inner join Composiciones on Composiciones.IdCompos = Componentes.IdCompos
                    where Composiciones.IdMed = " + id.ToString() + @"
                    group by PAsCompos.IdPA, PAsCompos.PA";
            IEnumerable<CodigoValor> datos = db.Query<CodigoValor>(query);
            if (datos == null)
                datos = new List<CodigoValor>();
            return datos;
        }

        /// <summary>
        /// Returns the active ingredients of the association id from PActivosDB.db, as code and
        /// trimmed name pairs. The result is empty, not null, when there are none.
        /// </summary>
        public static IEnumerable<CodigoValor> GetListaComponentesASO(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("PActivosDB.db");
            string query = @"Select PACTIVOS.CODACT As Codigo
                    , Rtrim(PACTIVOS.DENOFI) As Valor
                    from PRINASOC 
                    inner join PACTIVOS on PRINASOC.CODACT = PACTIVOS.CODACT
                    where PRINASOC.CODASO = " + id.ToString() + @"
                    ";
            IEnumerable<CodigoValor> datos = db.Query<CodigoValor>(query);
            if (datos == null)
                datos = new List<CodigoValor>();
            return datos;

        }

        /// <summary>
        /// Counts the composition rows of a medication by loading their ids. The result is 0 when
        /// there are none.
        /// </summary>
        public static int GetNumComposiciones(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("ComposicionesDB.db");

            string query = @"select Composiciones.IdCompos
                from Composiciones
                where Composiciones.IdMed = " + id.ToString() + @" ";
            IEnumerable<Composicion> datos = db.Query<Composicion>(query);
            if (datos == null)
                return 0;
            return datos.ToList().Count;
        }

        /// <summary>
        /// Returns the laboratory-analysis interferences of one active ingredient. The ?
        /// placeholder is bound to pa.Valor, so every row carries the ingredient's name as Causa,
        /// while the id is placed directly in the query text.
        /// </summary>
        public static IEnumerable<Interferencia> GetInterferenciasPA(CodigoValor pa, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AnalisisDB.db");
            // The LEFT JOINs keep analyses that have no relation, place or text, with those
            // columns coming back null. The REPLACE chain tightens spacing, so "Glucosa ( suero )"
            // becomes "Glucosa (suero)".
            string query = @"SELECT
                        AnalisisPact.IdPA AS IdCausa,
                        ? AS Causa,
                        Analisis.IdAnalisis,
                        RTRIM(REPLACE(REPLACE(REPLACE(Analisis.Analisis, ' - ', '-'), ' )', ')'),'( ','(')) AS Analisis, 
                        RTRIM(LUGANA.NOMBRE) AS Lugar,
                        RTRIM(RelacionesAnalisis.Relacion) AS Efecto, 
                        RTRIM(TextosAnalisis.Texto) AS Observaciones 
                        FROM AnalisisPact 
                        INNER JOIN Analisis ON (AnalisisPact.IdAnalisis=Analisis.IdAnalisis)
                        LEFT JOIN RelacionesAnalisis ON (AnalisisPact.IdRelacion=RelacionesAnalisis.IdRelacion)
                        LEFT JOIN LUGANA ON (Analisis.IdLugar=LUGANA.LUGANA)
                        LEFT JOIN TextosAnalisisPact On TextosAnalisisPact.IdAnalisis = AnalisisPact.IdAnalisis and TextosAnalisisPact.IdPA = AnalisisPact.IdPA
                        LEFT JOIN TextosAnalisis ON (TextosAnalisisPact.IdTexto=TextosAnalisis.IdTexto)
                        WHERE AnalisisPact.IdPA = " + pa.Codigo.ToString();
            IEnumerable<Interferencia> datos = db.Query<Interferencia>(query, pa.Valor);
            if (datos == null)
                datos = new List<Interferencia>();
            return datos;

        }
        /// <summary>
        /// Collects interferences per active ingredient of an association, one inner list per
        /// ingredient that has any. It returns null, not an empty list, when no ingredient has
        /// interferences.
        /// </summary>
        public static IEnumerable<IEnumerable<Interferencia>> GetInterferenciasASO(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AnalisisDB.db");

            // The component list is read without passing db, so it comes from its own
            // PActivosDB.db connection; db is only used for the analysis queries.
            List<CodigoValor> listaPAs = GetListaComponentesASO(id).ToList();
            List<List<Interferencia>> listaInterferencias = new List<List<Interferencia>>();
            foreach (var PA in listaPAs)
            {
                var interferenciasPA = GetInterferenciasPA(PA, db).ToList();
                if (interferenciasPA != null && interferenciasPA.Count>0)
                {
                    listaInterferencias.Add(interferenciasPA);
                }
            }
            if (listaInterferencias.Count > 0)
            {
                return listaInterferencias;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Same query as the overload above, but it takes only an ingredient id, so no name is
        /// bound and Causa is not filled with one.
        /// </summary>
        public static IEnumerable<Interferencia> GetInterferenciasPA(int idpa, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("AnalisisDB.db");
            string query = @"SELECT
                        AnalisisPact.IdPA AS IdCausa,
                        '' AS Causa,
                        Analisis.IdAnalisis,
                        RTRIM(REPLACE(REPLACE(REPLACE(Analisis.Analisis, ' - ', '-'), ' )', ')'),'( ','(')) AS Analisis, 
                        RTRIM(LUGANA.NOMBRE) AS Lugar,
                        RTRIM(RelacionesAnalisis.Relacion) AS Efecto, 
                        RTRIM(TextosAnalisis.Texto) AS Observaciones 
                        FROM AnalisisPact 
                        INNER JOIN Analisis ON (AnalisisPact.IdAnalisis=Analisis.IdAnalisis)
                        LEFT JOIN RelacionesAnalisis ON (AnalisisPact.IdRelacion=RelacionesAnalisis.IdRelacion)
                        LEFT JOIN LUGANA ON (Analisis.IdLugar=LUGANA.LUGANA)
                        LEFT JOIN TextosAnalisisPact On TextosAnalisisPact.IdAnalisis = AnalisisPact.IdAnalisis and TextosAnalisisPact.IdPA = AnalisisPact.IdPA
                        LEFT JOIN TextosAnalisis ON (TextosAnalisisPact.IdTexto=TextosAnalisis.IdTexto)
                        WHERE AnalisisPact.IdPA = " + idpa.ToString();
            IEnumerable<Interferencia> datos = db.Query<Interferencia>(query);
            if (datos == null)
                datos = new List<Interferencia>();
            return datos;

        }

        /// <summary>
        /// Merges the interferences of every active ingredient of a medication into one list. No
        /// connection is passed on, so each call opens its own database through the default.
        /// </summary>
        public static IEnumerable<Interferencia> GetInterferenciasMedicamento(int id)
        {
            List<CodigoValor> listaPAs = GetListaComponentes(id).ToList();
            List<Interferencia> listaInterferencias = new List<Interferencia>();
            foreach (var PA in listaPAs)
            {
                var interferenciasPA = GetInterferenciasPA(PA).ToList();
                // Union drops items that Interferencia's equality treats as equal and keeps
                // first-seen order. Each pass rebuilds the list.
                listaInterferencias = listaInterferencias.Union(interferenciasPA).ToList();
            }

            return listaInterferencias;
        }

        /// <summary>
        /// Returns the polymorphism names linked to a group id, taken from FarmacogeneticaDB.db.
        /// The Select runs over the list that was already loaded.
        /// </summary>
        public static IEnumerable<string> GetPolimorfismosGrupo(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("FarmacogeneticaDB.db");
            string query = @"select Polimorfismos.IdPolimorfismo, Polimorfismos.Polimorfismo 
                        from PolimorfismosGrupos
                        inner join Polimorfismos on Polimorfismos.IdPolimorfismo = PolimorfismosGrupos.IdPolimorfismo
                        where IdGrupo = " + id.ToString();
            IEnumerable<ClasePolimorfismo> datos = db.Query<ClasePolimorfismo>(query);
            if (datos == null)
                datos = new List<ClasePolimorfismo>();
            return datos.Select(item => item.Polimorfismo);
        }

       
        /// <summary>
        /// Returns the trimmed therapeutic-recommendation texts linked to a group id. The result is
        /// empty when the group has none.
        /// </summary>
        public static IEnumerable<string> GetRecomendacionesGrupo(int id, SQLiteConnection db = null)
        {
            if (db == null)
                db = GetDB("FarmacogeneticaDB.db");
            string query = @"select RECOMENDACIONTERAPEUTICA.IdRecomendacion, rtrim(RECOMENDACIONTERAPEUTICA.DesRecomendacion) AS Recomendacion
                        from RecomendacionesGrupos
                        inner join RECOMENDACIONTERAPEUTICA on RECOMENDACIONTERAPEUTICA.IdRecomendacion = RecomendacionesGrupos.IdRecomendacion
                        where IdGrupo = " + id.ToString();
            IEnumerable<RecomendacionTerapeutica> datos = db.Query<RecomendacionTerapeutica>(query);
            if (datos == null)
                datos = new List<RecomendacionTerapeutica>();
            return datos.Select(item => item.Recomendacion);
        }
    }
}
