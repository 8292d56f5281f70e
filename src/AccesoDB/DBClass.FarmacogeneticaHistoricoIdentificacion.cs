/*
 * Reads reference data from several SQLite databases, each opened by file name through GetDB
 * unless the caller passes a connection, and shapes it into model objects for display.
 * Pharmacogenetic data is built top-down on one connection: a medication or ASO id is expanded
 * into components, each component into biomarkers, each biomarker into polymorphism groups, and
 * each group into polymorphisms and recommendations. Update history is read as distinct dates
 * first, then the changes recorded on each date. Identification rows become a table of column
 * titles plus value rows whose columns depend on the form type code and the number of
 * compositions. Quality alert lots and documents, and supply problem documents, are read with one
 * query each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SQLite;
using System.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using BotPlusApp.Models;

namespace BotPlusApp.AccesoDB
{
    static partial class DBClass
    {
        //*********************************************** Farmacogenética ***********************************************
        public static IEnumerable<GrupoPolimorfismos> GetGruposPolimorfismosPABio(int idpa, int idbio, SQLiteConnection? db = null)
        {
            // Every method in this region reads this database file; a connection passed in by the
            // caller is used as is, which lets the nested lookups below share a single connection.
            string baseDB = "FarmacogeneticaDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // Selects the groups tied to both the active ingredient and the biomarker. The left
            // joins keep a group whose effect or phenotype has no matching row, leaving those
            // columns null, and RTRIM strips trailing spaces from the text columns.
            sql = @"Select IdGrupo
                        ,EFECTOFARMACOLOGICO.IdEfecto
                        ,RTRIM(EFECTOFARMACOLOGICO.DesEfecto) As Efecto
                        ,FENOTIPO.IdFenotipo
                        ,FENOTIPO.DesFenotipo
                        ,RTRIM(GruposPolimorfismos.Observaciones) AS Observaciones
                        from GruposPolimorfismos
                        left join EFECTOFARMACOLOGICO ON EFECTOFARMACOLOGICO.IdEfecto = GruposPolimorfismos.IdEfecto
                        left join FENOTIPO on FENOTIPO.IdFenotipo = GruposPolimorfismos.IdFenotipo
                        WHERE GruposPolimorfismos.IdPA = " + idpa + @"
                        and GruposPolimorfismos.IdBiomarcador = " + idbio + " ";
            // sqlite-net's Query materialises the rows into a list, so the properties set in the
            // loop below stay on the objects that are returned.
            IEnumerable<GrupoPolimorfismos> grupos = db.Query<GrupoPolimorfismos>(sql);
            // Lets callers iterate the result without a null check.
            if (grupos == null) grupos = new List<GrupoPolimorfismos>();
            foreach (GrupoPolimorfismos grupo in grupos)
            {
                // Each group is filled by two more queries on the same connection, so a biomarker
                // with 4 groups costs 8 extra queries.
                grupo.Polimorfismos = GetPolimorfismosGrupo(grupo.IdGrupo, db);
                grupo.RecomendacionesTerapeuticas = GetRecomendacionesGrupo(grupo.IdGrupo, db);
            }
            return grupos;
        }

        /// <summary>
        /// Lists the biomarkers recorded for one active ingredient and attaches to each its
        /// polymorphism groups, so the returned items are fully populated.
        /// </summary>
        public static IEnumerable<Biomarcador> GetBiomarcadoresPA(int idpa, SQLiteConnection? db = null)
        {
            string baseDB = "FarmacogeneticaDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // The inner join drops BiomarcadoresPA rows whose biomarker has no row in
            // Biomarcadores, while the left join keeps biomarkers without a type. The aliases
            // Nombre, Tipo and Observaciones match the Biomarcador properties that sqlite-net
            // fills by column name.
            sql = @"Select 
                            Biomarcadores.IdBiomarcador
                            ,Biomarcadores.Biomarcador As Nombre
                            ,TIPOBIOMARCADOR.IdTipo
                            ,TIPOBIOMARCADOR.DesTipo As Tipo
                            ,RTRIM(BiomarcadoresPA.ObservacionesBio) as Observaciones
                            from BiomarcadoresPA 
                            inner join Biomarcadores on Biomarcadores.IdBiomarcador = BiomarcadoresPA.IdBiomarcador
                            left join TIPOBIOMARCADOR on TIPOBIOMARCADOR.IdTipo = Biomarcadores.IdTipo
                            where IdPA =  " + idpa.ToString();
            IEnumerable<Biomarcador> biomarcadores = db.Query<Biomarcador>(sql);
            if (biomarcadores == null) biomarcadores = new List<Biomarcador>();
            foreach (Biomarcador biomarcador in biomarcadores)
            {
                // The same idpa is passed down because groups are selected by the pair of active
                // ingredient and biomarker, not by biomarker alone.
                biomarcador.Polimorfismos = GetGruposPolimorfismosPABio(idpa, biomarcador.IdBiomarcador, db);
            }
            return biomarcadores;
        }
        
        /// <summary>
        /// Returns null rather than an empty object when the component has no biomarkers, and the
        /// list-building methods below use that null to skip it. Codigo is taken as the active
        /// ingredient id and Valor as its name.
        /// </summary>
        public static FarmacogeneticaPA? GetFarmacogeneticaPA(CodigoValor pa, SQLiteConnection? db = null)
        {
            string baseDB = "FarmacogeneticaDB.db";
            if (db == null) db = GetDB(baseDB);
            
            // ToList gives the model a List and lets the count be checked before any object is
            // built.
            List<Biomarcador> biomarcadores = GetBiomarcadoresPA(pa.Codigo, db).ToList();
            if (biomarcadores.Count > 0)
            {
                FarmacogeneticaPA farmacogeneticaPA = new FarmacogeneticaPA();
                farmacogeneticaPA.IdPrincipioActivo = pa.Codigo;
                farmacogeneticaPA.PrincipioActivo = pa.Valor;
                farmacogeneticaPA.Biomarcadores = biomarcadores;
                return farmacogeneticaPA;
            }
            return null;
        }
        /// <summary>
        /// Same as the CodigoValor overload for callers that have only the id; the ingredient name
        /// is left as an empty string.
        /// </summary>
        public static FarmacogeneticaPA? GetFarmacogeneticaPA(int idPA, SQLiteConnection? db = null)
        {
            string baseDB = "FarmacogeneticaDB.db";
            if (db == null) db = GetDB(baseDB);

            List<Biomarcador> biomarcadores = GetBiomarcadoresPA(idPA, db).ToList();
            if (biomarcadores.Count > 0)
            {
                FarmacogeneticaPA farmacogeneticaPA = new FarmacogeneticaPA();
                farmacogeneticaPA.IdPrincipioActivo = idPA;
                farmacogeneticaPA.PrincipioActivo = "";
                farmacogeneticaPA.Biomarcadores = biomarcadores;
                return farmacogeneticaPA;
            }
            return null;
        }

        /// <summary>
        /// Expands a medication into its components and keeps only those with pharmacogenetic data,
        /// so a medication whose components have none yields an empty list, not null.
        /// </summary>
        public static IEnumerable<FarmacogeneticaPA> GetFarmacogeneticaMedicamento(int id, SQLiteConnection? db = null)
        {
            string baseDB = "FarmacogeneticaDB.db";
            if (db == null) db = GetDB(baseDB);
            
            // GetListaComponentes is called with the id alone; db is shared only with the
            // per-component lookups in the loop.
            List<CodigoValor> componentes = GetListaComponentes(id).ToList();
            List<FarmacogeneticaPA> resultado = new List<FarmacogeneticaPA>();
            foreach (CodigoValor componente in componentes)
            {
                // Components are visited in list order, so the result keeps that order with the
                // skipped components left out.
                var farmacogeneticaPA = GetFarmacogeneticaPA(componente, db);
                if (farmacogeneticaPA != null) resultado.Add(farmacogeneticaPA);
            }
            return resultado;
        }
        
        /// <summary>
        /// Same as GetFarmacogeneticaMedicamento, except that the components come from
        /// GetListaComponentesASO.
        /// </summary>
        public static IEnumerable<FarmacogeneticaPA> GetFarmacogeneticaAso(int id, SQLiteConnection? db = null)
        {
            string baseDB = "FarmacogeneticaDB.db";
            if (db == null) db = GetDB(baseDB);

            List<CodigoValor> aso = GetListaComponentesASO(id).ToList();
            List<FarmacogeneticaPA> resultado = new List<FarmacogeneticaPA>();
            foreach (CodigoValor componente in aso)
            {
                var farmacogeneticaPA = GetFarmacogeneticaPA(componente, db);
                if (farmacogeneticaPA != null) resultado.Add(farmacogeneticaPA);
            }
            return resultado;
        }
        
        //*********************************************** Historico Actualizaciones ***********************************************
        public static IEnumerable<CambioHistorico> GetCambiosHistorico(int id, string fecha, SQLiteConnection? db = null)
        {
            // History queries read their own database file.
            string baseDB = "HistoricoDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // One row per change of the medication on the given date, with Tipo taken from the
            // change type's description. The three left joins attach the previous laboratory, name
            // or price when the change has such a detail row; otherwise those columns are null.
            sql = @"Select Historico.DESCRIPCION As Tipo
                        , RTRIM(HistoricoEspeci.Observaciones) AS Observaciones
                        , RTRIM(CambiosLaboratorio.LabAnterior) AS LabAnterior
                        , RTRIM(CambiosNombre.NomAnterior) AS NomAnterior
                        , CambiosPrecio.PreAnterior
                        from Historico
                        inner join HistoricoEspeci on HistoricoEspeci.IdHistorico = HISTORICO.CODTIPO
                        LEFT JOIN CambiosLaboratorio ON HistoricoEspeci.IdHistoricoEspeci = CambiosLaboratorio.IdHistoricoEspeci
                        LEFT JOIN CambiosNombre ON HistoricoEspeci.IdHistoricoEspeci = CambiosNombre.IdHistoricoEspeci
                        LEFT JOIN CambiosPrecio ON HistoricoEspeci.IdHistoricoEspeci = CambiosPrecio.IdHistoricoEspeci
                        where IdMed = " + id.ToString() + @"
                        and Fecha = ? ";
            
            // The date is bound to the ? placeholder rather than written into the SQL, while the
            // id is written in as an integer.
            return db.Query<CambioHistorico>(sql, fecha);
        }
        
        public static IEnumerable<CambioHistorico> GetCambiosHistoricoPA(int id, string fecha, SQLiteConnection? db = null)
        {
            string baseDB = "HistoricoDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // Returns the same CambioHistorico shape as the medication query, with the previous
            // laboratory, name and price columns forced to null, since these rows come only from
            // HistoricoPA and its observations.
            sql = @"Select Historico.DESCRIPCION As Tipo
                        , RTRIM(HistoricoPA.Observaciones) AS Observaciones
                        , null AS LabAnterior
                        , null AS NomAnterior
                        , null AS PreAnterior
                        from Historico
                        inner join HistoricoPA on HistoricoPA.IdHistorico = HISTORICO.CODTIPO
                        where IdPA = " + id.ToString() + @"
                        and Fecha = ? ";
            
            return db.Query<CambioHistorico>(sql, fecha);
        }
        
        public static IEnumerable<CambioHistorico> GetCambiosHistoricoPAs(IEnumerable<int> ids, string fecha, SQLiteConnection? db = null)
        {
            string baseDB = "HistoricoDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // Like GetCambiosHistoricoPA but over several ingredients at once: the ids are joined
            // with commas into the IN list, so ids 3, 7 and 12 give IdPA in (3,7,12).
            sql = @"Select Historico.DESCRIPCION As Tipo
                        , RTRIM(HistoricoPA.Observaciones) AS Observaciones
                        , null AS LabAnterior
                        , null AS NomAnterior
                        , null AS PreAnterior
                        from Historico
                        inner join HistoricoPA on HistoricoPA.IdHistorico = HISTORICO.CODTIPO
                        where IdPA in (" + string.Join(",", ids) + @")
                        and Fecha = ? ";
            
            return db.Query<CambioHistorico>(sql, fecha);
        }
        
        /// <summary>
        /// Builds a medication's update history grouped by date, each date carrying its list of
        /// changes.
        /// </summary>
        public static IEnumerable<FechasHistorico> GetHistoricoMedicamento(int id, SQLiteConnection? db = null)
        {
            string baseDB = "HistoricoDB.db";
            if (db == null) db = GetDB(baseDB);
            string sqlFechas;
            // GROUP BY Fecha returns each date once however many changes share it; there is no
            // ORDER BY, so the order of dates is left to SQLite.
            sqlFechas = @"Select Fecha
                        from HistoricoEspeci
                        where IdMed = " + id.ToString() + @"
                        GROUP BY Fecha ";
            
            IEnumerable<FechasHistorico> fechas = db.Query<FechasHistorico>(sqlFechas);
            // The changes are attached only when dates exist; with none, the empty sequence from
            // the query is returned as it is.
            if (fechas != null)
            {
                if (fechas.ToList().Count > 0)
                {
                    foreach (FechasHistorico fecha in fechas)
                    {
                        // The connection is not forwarded, so GetCambiosHistorico obtains its own
                        // through GetDB for each date.
                        fecha.Cambios = GetCambiosHistorico(id,fecha.Fecha);
                    }
                }
            }
            return fechas;
        }

        /// <summary>
        /// Same as GetHistoricoMedicamento for an active ingredient, reading both the dates and the
        /// changes from HistoricoPA.
        /// </summary>
        public static IEnumerable<FechasHistorico> GetHistoricoPA(int id, SQLiteConnection? db = null)
        {
            string baseDB = "HistoricoDB.db";
            if (db == null) db = GetDB(baseDB);
            string sqlFechas;
            sqlFechas = @"Select Fecha
                        from HistoricoPA
                        where IdPA = " + id.ToString() + @"
                        GROUP BY Fecha ";
            
            IEnumerable<FechasHistorico> fechas = db.Query<FechasHistorico>(sqlFechas);
            if (fechas != null)
            {
                if (fechas.ToList().Count > 0)
                {
                    foreach (FechasHistorico fecha in fechas)
                    {
                        fecha.Cambios = GetCambiosHistoricoPA(id,fecha.Fecha);
                    }
                }
            }
            return fechas;
        }

        /// <summary>
        /// The history of an ASO is the merged history of its components: every date on which any
        /// component changed, each with the changes of all components on that date.
        /// </summary>
        public static IEnumerable<FechasHistorico> GetHistoricoAso(int id, SQLiteConnection? db = null)
        {
            string baseDB = "HistoricoDB.db";
            if (db == null) db = GetDB(baseDB);
            IEnumerable<CodigoValor> aso = GetListaComponentesASO(id);
            string sqlFechas;
            // The component codes form the IN list, so components 5 and 9 give IdPA in (5,9), and
            // a date shared by both appears once because of GROUP BY.
            sqlFechas = @"Select Fecha
                        from HistoricoPA
                        where IdPA in (" + string.Join(",", aso.Select(item => item.Codigo)) + @")
                        GROUP BY Fecha ";
            IEnumerable<FechasHistorico> fechas = db.Query<FechasHistorico>(sqlFechas);
            if (fechas != null)
            {
                if (fechas.ToList().Count > 0)
                {
                    foreach (FechasHistorico fecha in fechas)
                    {
                        // The full code list is passed for each date, so a date's changes cover
                        // every component, not only the one whose change produced that date.
                        fecha.Cambios = GetCambiosHistoricoPAs(aso.Select(item => item.Codigo), fecha.Fecha, db);
                    }
                }
            }
            return fechas;
        }
        
        //*********************************************** Identificación MUH  ***********************************************
        public static IEnumerable<RegistroIdentificacion> GetRegistrosIdentificacionMedicamento(int id, SQLiteConnection? db = null)
        {
            // Identification data is read from its own database file.
            string baseDB = "IdentificacionDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // One row per identification record of the medication. The form image path is
            // './Formas/' followed by the trimmed file name, Longitud falls back to ANCHO when
            // LARGO is null so a record with only a width still reports a size, and both colours
            // come from the same COLOR table under two aliases.
            sql = @"SELECT RTRIM(F.DESFORMA) AS NombreForma
                            , './Formas/' ||  RTRIM(F.IMAGEN) AS URLForma
                            , rtrim(C1.DESCOLOR) AS NombreColor1
                            , I.CLAROSCURO AS ClaroOscuro1
                            , I.RANURA AS Ranura
                            , CASE WHEN I.LARGO IS NULL THEN I.ANCHO ELSE I.LARGO END AS Longitud
                            , RTRIM(I.INSCRIPCIONA) AS InscripcionA
                            , RTRIM(I.INSCRIPCIONB) AS InscripcionB
                            , rtrim(C2.DESCOLOR) AS NombreColor2
                            , I.CLAROSCURO2 AS ClaroOscuro2
                            , I.LOGO AS Dibujo
                            , rtrim(S.DESSABOR) as NombreSabor 
                        FROM IDENTIFICACIONES AS I
                                LEFT JOIN COLOR AS C1 ON (C1.CODCOLOR=I.CODCOLOR)
                                LEFT JOIN COLOR AS C2 ON (C2.CODCOLOR=I.CODCOLOR2)
                                LEFT JOIN SABORES AS S ON (S.CODSABOR=I.CODSABOR) 
                                LEFT JOIN FORMAS AS F ON (F.CODFORMA=I.CODFORMA) 
                        WHERE ESPEUNIC =  " + id.ToString();
            return db.Query<RegistroIdentificacion>(sql);
        }
        
        /// <summary>
        /// Builds a table: Titulos holds the column headings and each Identificaciones entry holds
        /// a Valores list whose items line up with those headings by position. It never returns
        /// null; with no records both lists stay empty.
        /// </summary>
        public static FichaMUH_Identificacion? GetIdentificacionMedicamento(int id, SQLiteConnection? db = null)
        {
            string baseDB = "IdentificacionDB.db";
            if (db == null) db = GetDB(baseDB);
            // The number of compositions decides below whether each record gets its own row or all
            // records are folded into one row.
            int numComposiciones = GetNumComposiciones(id);
            // The type code of the medication's dosage form decides which columns apply.
            string tipoIdentificacion = GetFormaFarma(GetIdFF(id)).TipoIdentificacion;
            // After this default the code is never null or empty, so the null and empty tests in
            // the flags below always hold and only the comparisons with CO and JA decide them.
            if (tipoIdentificacion is null || tipoIdentificacion == "")
            {
                tipoIdentificacion = "CO";
            }
            FichaMUH_Identificacion identificacionMUH = new FichaMUH_Identificacion();
            identificacionMUH.Titulos = new List<string>();
            identificacionMUH.Identificaciones = new List<DatosIdentificacion>();
            IEnumerable<RegistroIdentificacion> registros = GetRegistrosIdentificacionMedicamento(id, db);
            if (registros != null)
            {
                int num_Registros = registros.ToList().Count;
                if (num_Registros > 0)
                {
                    // Starting flags: colour always shows; form, groove and length only for CO;
                    // inscription and drawing for every code except JA; flavour only for JA until
                    // the loop below.
                    bool formaVisible = tipoIdentificacion == "CO";
                    bool colorVisible = true;
                    bool colorDobleVisible = false;
                    bool ranuraVisible = tipoIdentificacion == "CO";
                    bool tamVisible = tipoIdentificacion == "CO";
                    bool inscripcionVisible = (tipoIdentificacion != "JA") && tipoIdentificacion != "" && tipoIdentificacion != null;
                    bool inscripcionDobleVisible = false;
                    bool dibujoVisible = (tipoIdentificacion != "JA") && tipoIdentificacion != "" && tipoIdentificacion != null;
                    bool saborVisible = (tipoIdentificacion == "JA");
                    bool hayVariasComp = numComposiciones > 1;


                    // One pass over all records can only turn flags on: a second colour column or
                    // a plural inscription title when any record has both values filled and the
                    // code is not JA, and the flavour column for CO when any record names a
                    // flavour.
                    for (int i = 0; i < num_Registros; i++)
                    {
                        RegistroIdentificacion registroIdentificacion = registros.ToList()[i];

                        colorDobleVisible = (colorDobleVisible || ((tipoIdentificacion != "JA") && (registroIdentificacion.NombreColor1 != "") && (registroIdentificacion.NombreColor2 != "") && (registroIdentificacion.NombreColor1 != null) && (registroIdentificacion.NombreColor2 != null))); 
                        inscripcionDobleVisible = (inscripcionDobleVisible || ((tipoIdentificacion != "JA") && (registroIdentificacion.InscripcionA != "") && (registroIdentificacion.InscripcionB != "") && (registroIdentificacion.InscripcionA != null) && (registroIdentificacion.InscripcionB != null)));
                        saborVisible = (saborVisible || ((tipoIdentificacion == "CO") && (registroIdentificacion.NombreSabor != null) && (registroIdentificacion.NombreSabor != "")));
                    }
                    // Titles are added in the same order in which each row adds its values below,
                    // so changing one order without the other misaligns the table. Example: code
                    // CO, one record with two colours and no flavour gives Forma, Color 1, Color
                    // 2, Ranura, Longitud, Inscripción, Dibujo.
                    if (formaVisible) identificacionMUH.Titulos.Add("Forma");
                    if (colorVisible)
                    {
                        if (!colorDobleVisible)
                        {
                            identificacionMUH.Titulos.Add("Color");
                        }
                        else
                        {
                            identificacionMUH.Titulos.Add("Color 1");
                            identificacionMUH.Titulos.Add("Color 2");
                        }
                    }
                    if (ranuraVisible) identificacionMUH.Titulos.Add("Ranura");
                    if (tamVisible) identificacionMUH.Titulos.Add("Longitud");
                    if (inscripcionVisible)
                    { 
                        if (!inscripcionDobleVisible)
                        {
                            identificacionMUH.Titulos.Add("Inscripción"); 
                        }
                        else
                        {
                            // Both inscriptions still share one column; the row joins them into
                            // one cell instead of adding a second value.
                            identificacionMUH.Titulos.Add("Inscripciones"); 
                        }
                    }
                    if (dibujoVisible) identificacionMUH.Titulos.Add("Dibujo");
                    if (saborVisible) identificacionMUH.Titulos.Add("Sabor");
                    
                    // With more than one composition each record becomes its own row, in the order
                    // the query returned them.
                    if (hayVariasComp)
                    {
                        for (int i = 0; i < num_Registros; i++)
                        {
                            RegistroIdentificacion registroIdentificacion = registros.ToList()[i];
                            DatosIdentificacion datosIdentificacion = new DatosIdentificacion();
                            datosIdentificacion.Valores = new List<string>();

                            // A record without a form name still adds an empty cell so that later
                            // values keep their positions; the image path is set only when there
                            // is a name.
                            if (formaVisible)
                            {
                                if (registroIdentificacion.NombreForma != null && registroIdentificacion.NombreForma != "")
                                {
                                    datosIdentificacion.URLForma = registroIdentificacion.URLForma;
                                    datosIdentificacion.Valores.Add(registroIdentificacion.NombreForma);
                                } else
                                {
                                    datosIdentificacion.Valores.Add("");
                                }  
                            }
                                
                            if (colorVisible)
                            {
                                if (registroIdentificacion.NombreColor1 != null && registroIdentificacion.NombreColor1 != "")
                                {
                                    string valor = registroIdentificacion.NombreColor1;
                                    // The shade code appends a word: colour Blanco with
                                    // ClaroOscuro1 'C' gives 'Blanco claro', 'O' gives 'Blanco
                                    // oscuro', and any other code leaves the name as it is.
                                    if (registroIdentificacion.ClaroOscuro1 == "C") valor = valor + " claro";
                                    if (registroIdentificacion.ClaroOscuro1 == "O") valor = valor + " oscuro";
                                    datosIdentificacion.Valores.Add(valor);
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("");
                                }
                            }

                            // When the second colour column exists every row adds a value for it,
                            // the record's second colour as read, even when that record has none,
                            // so each row has as many cells as there are titles.
                            if (colorDobleVisible)
                            {
                                string valor2 = registroIdentificacion.NombreColor2;
                                if (registroIdentificacion.ClaroOscuro2 == "C") valor2 = valor2 + " claro";
                                if (registroIdentificacion.ClaroOscuro2 == "O") valor2 = valor2 + " oscuro";
                                datosIdentificacion.Valores.Add(valor2);
                            }
                            if (ranuraVisible)
                            {
                                // Only 'S' reads as Sí; any other value, null included, shows No.
                                if (registroIdentificacion.Ranura == "S")
                                {
                                    datosIdentificacion.Valores.Add("Sí");
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("No");
                                }
                            }
                            if (tamVisible)
                            {
                                // A length of zero or less gives an empty cell; a length of 5
                                // gives '5 mm'.
                                if (registroIdentificacion.Longitud > 0)
                                {
                                    datosIdentificacion.Valores.Add(registroIdentificacion.Longitud.ToString() + " mm");
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("");
                                }
                            }
                            if (inscripcionVisible) 
                            {
                                // Inscriptions A and B are joined with a fixed separator string
                                // when both are present, so A '10' and B 'X' give '10', the
                                // separator, then 'X'; when only one is present it is used alone,
                                // and with neither the cell is empty.
                                string inscripcion = "";
                                if (registroIdentificacion.InscripcionA != null && registroIdentificacion.InscripcionA != "") 
                                {
                                    inscripcion = inscripcion + registroIdentificacion.InscripcionA; 
                                }
                                if (registroIdentificacion.InscripcionB != null && registroIdentificacion.InscripcionB != "") 
                                {
                                    if (inscripcion != "") inscripcion = inscripcion + "#@#@#@#" + registroIdentificacion.InscripcionB;
                                    else inscripcion = registroIdentificacion.InscripcionB;
                                }
                                datosIdentificacion.Valores.Add(inscripcion);
                            }
                            if (dibujoVisible)
                            {
                                if (registroIdentificacion.Dibujo == "S")
                                {
                                    datosIdentificacion.Valores.Add("Sí");
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("No");
                                }
                            }
                            if (saborVisible)
                            {
                                // The flavour name is added as read, which may be null or empty
                                // for a record without one.
                                datosIdentificacion.Valores.Add(registroIdentificacion.NombreSabor);
                            }
                            identificacionMUH.Identificaciones.Add(datosIdentificacion);
                        }
                    }
                    else
                    {
                        // With one composition or none a single row is built: colours are merged
                        // from all records, while every other cell comes from the first record.
                        DatosIdentificacion datosIdentificacion = new DatosIdentificacion();
                        datosIdentificacion.Valores = new List<string>();
                        if (num_Registros > 0)
                        {
                            // Groove, length, inscription, drawing and flavour are read from this
                            // first record only, so differences between records in those fields do
                            // not show in this branch.
                            RegistroIdentificacion registroIdentificacion = registros.ToList()[0];

                            if (formaVisible)
                            {
                                if (registroIdentificacion.NombreForma != null && registroIdentificacion.NombreForma != "")
                                {
                                    datosIdentificacion.URLForma = registroIdentificacion.URLForma;
                                    datosIdentificacion.Valores.Add(registroIdentificacion.NombreForma);
                                } else
                                {
                                    datosIdentificacion.Valores.Add("");
                                }
                                    
                            }
                            // Colours from all records are combined into one cell with " / ". A
                            // name, with its shade suffix, is appended only when it is not in the
                            // cell yet. For example, Rojo, Azul, Rojo gives "Rojo / Azul".
                            if (colorVisible)
                            {
                                string valor = "";
                                string valor2 = "";
                                for (int i = 0; i < num_Registros; i++)
                                {
                                    RegistroIdentificacion Registro = registros.ToList()[i];
                                    if (Registro.NombreColor1 != null && Registro.NombreColor1 != "")
                                    {
                                        string color = Registro.NombreColor1;
                                        if (Registro.ClaroOscuro1 == "C") color = color + " claro";
                                        if (Registro.ClaroOscuro1 == "O") color = color + " oscuro";
                                        if (!valor.Split(" / ").Contains(color)) valor = valor == "" ? color : valor + " / " + color;
                                    }

                                    if (colorDobleVisible)
                                    {
                                        if (Registro.NombreColor2 != null && Registro.NombreColor2 != "")
                                        {
                                            string color2 = Registro.NombreColor2;
                                            if (Registro.ClaroOscuro2 == "C") color2 = color2 + " claro";
                                            if (Registro.ClaroOscuro2 == "O") color2 = color2 + " oscuro";
                                            if (!valor2.Split(" / ").Contains(color2)) valor2 = valor2 == "" ? color2 : valor2 + " / " + color2;
                                        }
                                    }
                                }
                                datosIdentificacion.Valores.Add(valor);
                                // The merged second colour cell is added only when its column
                                // exists, keeping the row aligned with the titles.
                                if (colorDobleVisible) datosIdentificacion.Valores.Add(valor2);
                            }
                            if (ranuraVisible)
                            {
                                if (registroIdentificacion.Ranura == "S")
                                {
                                    datosIdentificacion.Valores.Add("Sí");
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("No");
                                }
                            }
                            if (tamVisible) 
                            {
                                if (registroIdentificacion.Longitud > 0)
                                {
                                    datosIdentificacion.Valores.Add(registroIdentificacion.Longitud.ToString() + " mm");
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("");
                                }
                            }
                            if (inscripcionVisible) 
                            {
                                string inscripcion = "";
                                // An empty InscripcionA is appended here too, but it adds nothing,
                                // so the cell ends up the same as in the per-record branch.
                                if (registroIdentificacion.InscripcionA != null) inscripcion = inscripcion + registroIdentificacion.InscripcionA;
                                if (registroIdentificacion.InscripcionB != null && registroIdentificacion.InscripcionB != "") 
                                {
                                    if (inscripcion != "") inscripcion = inscripcion + "#@#@#@#" + registroIdentificacion.InscripcionB;
                                    else inscripcion = registroIdentificacion.InscripcionB;
                                }
                                datosIdentificacion.Valores.Add(inscripcion);
                            }
                            if (dibujoVisible)
                            {
                                if (registroIdentificacion.Dibujo == "S")
                                {
                                    datosIdentificacion.Valores.Add("Sí");
                                }
                                else
                                {
                                    datosIdentificacion.Valores.Add("No");
                                }
                            }
                            if (saborVisible) 
                            {
                                datosIdentificacion.Valores.Add(registroIdentificacion.NombreSabor);
                            }
                            
                            identificacionMUH.Identificaciones.Add(datosIdentificacion);
                        }
                    }
                    
                }
            }
            return identificacionMUH;
        }
        //*********************************************** Alertas de Calidad ***********************************************
        public static IEnumerable<Lote> GetLotesAfectados(int idMed, int idAlerta, SQLiteConnection? db = null)
        {
            // Alert queries read their own database file.
            string baseDB = "AlertasCalidadDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // Returns the lots of one medication named in one alert, each with its lot number and
            // expiry date; both ids are written into the SQL as integers.
            sql = @"SELECT LOTESALERTA.NLOTE AS NumLote,
                        LOTESALERTA.FECHA AS FechaCaducidad
                        FROM LOTESALERTA
                        WHERE LOTESALERTA.IDALERTA =" + idAlerta.ToString() + @"
                        AND LOTESALERTA.ESPEUNIC = " + idMed.ToString() + " ";
            
            return db.Query<Lote>(sql);
        } 
                
        /// <summary>
        /// Collects the documents linked to an alert and wraps them in one group with IdTipo 99 and
        /// a fixed label; returns null when the alert has no documents.
        /// </summary>
        public static DocumentosDeTipo? GetDocumentosAlerta(int idAlerta, SQLiteConnection? db = null)
        {
            string baseDB = "AlertasCalidadDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            sql = @"SELECT MULTIMEDIA.CODMULT AS IdDocumento,
                                MULTIMEDIA.CODTIPO AS IdTipo, 
                                RTRIM(TIPODOCU.DESCRIPC) AS Tipo,
                                MULTIMEDIA.TITULO AS Titulo,
                                MULTIMEDIA.FECCREACION AS Fecha,
                                CASE WHEN SUBSTR(UBIC_FISICA,1,8)= 'https://' THEN UBIC_FISICA ELSE @basehref || REPLACE(UBIC_FISICA, '\','/') END AS URL
                                FROM MULTIMEDIAALERT AS MULTIMEDIA 
                                INNER JOIN MULTALERT ON MULTIMEDIA.CODMULT = MULTALERT.CODMULT
                                INNER JOIN TIPODOCU ON MULTIMEDIA.CODTIPO = TIPODOCU.CODTIPO
                                WHERE MULTALERT.IDALERTA = " + idAlerta.ToString();
            // @basehref is a text marker replaced with a quoted SQL literal before the query runs,
            // not a bound parameter, so the quotes belong to the replacement string.
            sql = sql.Replace("@basehref", "'https://documentos.example'");
            IEnumerable<Documento> documentos = db.Query<Documento>(sql);
            if (documentos != null)
            {
                if (documentos.ToList().Count > 0)
                {
                    DocumentosDeTipo documentosDeTipo = new DocumentosDeTipo();
                    documentosDeTipo.IdTipo = 99;
                    documentosDeTipo.Tipo = "Documentos de tipo";
                    documentosDeTipo.Documentos = documentos;
                    return documentosDeTipo;
                }
            }
            return null;
        } 

        //*********************************************** Problemas de Suministro ***********************************************
        public static IEnumerable<Documento>? GetDocumentosPS(int id, SQLiteConnection? db = null)
        {
            // Supply problem documents are read from their own database file.
            string baseDB = "ProblemasSuministroDB.db";
            if (db == null) db = GetDB(baseDB);
            string sql;
            // Same URL rule as the alert documents, but every row gets the same fixed type label
            // and documents are matched to the medication through ESPEMULTPS rather than to an
            // alert.
            sql = @"SELECT MULTIMEDIA.CODMULT AS IdDocumento,
                                MULTIMEDIA.CODTIPO AS IdTipo, 
                                'Problemas de suministro' AS Tipo,
                                MULTIMEDIA.TITULO AS Titulo,
                                MULTIMEDIA.FECCREACION AS Fecha,
                                CASE WHEN SUBSTR(UBIC_FISICA,1,8)= 'https://' THEN UBIC_FISICA ELSE @basehref || REPLACE(UBIC_FISICA, '\','/') END AS URL
                                FROM MULTIMEDIAPS AS MULTIMEDIA 
                                INNER JOIN ESPEMULTPS AS ESPEMULT ON MULTIMEDIA.CODMULT = ESPEMULT.CODMULT
                                WHERE ESPEMULT.ESPEUNIC = " + id.ToString();
            sql = sql.Replace("@basehref", "'https://documentos.example'");
            // Starts empty, so a failing query returns an empty sequence, as a query with no
            // matches does.
            IEnumerable<Documento>? documentos = new List<Documento>();
            try
            {
                documentos = db.Query<Documento>(sql);
            }
            catch (Exception) 
            {
                //Mientras en las Base de datos no exista ESPEUNIC y no aparezca la tabla MULTIMEDIAPS
                //Hay que catchar errores para evitar excepciones
            }
            
            return documentos;
        }

    }
}
