/*
 * Reads tables from a Firebird database into lists of entity objects, with one public loader per
 * table. Each loader returns a Podosat6Result that carries the list, a DataType tag, an Order
 * number, a running ItemCount and any exception caught. Every loader opens its own FbConnection
 * from the stored connection string, runs one SELECT, maps each row column by column into a new
 * object, and counts and appends it. Failures do not leave the public loaders: they are stored on
 * the result, which keeps the rows read before the failure. Two loaders run an extra query for
 * each row read: Praticiens looks up a two-letter culture, and Ex_Pedicuries loads sub-records.
 * The connection string is the only state shared between calls, so the loaders can be called in
 * any order and more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Podosat6DataProvider.Entity;
using Entity = Podosat6DataProvider.Entity;
using FirebirdSql.Data.FirebirdClient;

namespace PodosatSynch.Podosat6DataProvider
{
    /// <summary>
    /// No connection is held between calls, so one instance can be kept and its loaders called
    /// repeatedly. Each call re-reads its whole table and returns a new result object with a new
    /// list, so results from earlier calls are never changed by later ones.
    /// </summary>
    public class DataContext
    {
        /// <summary>
        /// Set once by the constructor and read by every loader and by both private helpers to
        /// build a new FbConnection. Nothing checks or parses it here, so a bad value only shows up
        /// when a loader opens the connection: as the Exception on that loader's result, or as the
        /// "fr" fallback in the culture helper.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Only stores the string and opens nothing, so an unreachable database does not fail
        /// construction. Whatever is passed is accepted; any problem with it appears later, inside
        /// a loader's try block, where it is caught.
        /// </summary>
        public DataContext(string _connectionString)
        {
            connectionString = _connectionString;
            
        }

        /// <summary>
        /// Tags each result with the kind of rows in its List; the member a loader picks matches
        /// the element type of the list it creates. The numbers are explicit and have no link to
        /// Order: Actes sets Acte (1) with Order 0, and Banks sets Bank (0) with Order 1.
        /// Renumbering a member changes the integer that any consumer stores or compares.
        /// </summary>
        public enum DataType
        {
            Bank = 0,
            Acte = 1,
            CustomCaption = 2,
            Gender = 3,
            profession = 4,
            RdvStatus = 5,
            Speciality = 6,
            Sport = 7,
            RdvT = 8,
            Rubrique = 9,
            Medecin = 10,
            Practicionner = 11,
            Patient = 12,
            RDV = 13,
            Motif = 14,
            Interrogatoire = 15,
            LectureCarte = 16,
            LRDVAct = 17,
            PedicurieDivers = 18,
            Chaussure = 19,
            Marche = 20,
            Pedicurie = 21,
            FaceDos = 22,
            FilAPlomb = 23,
            Appareillage = 24,
            Podoscopique = 25,
            Pathologie = 26,
            Visio = 27
        }



        /// <summary>
        /// Loads every row of the Acte table as P6Acte objects, tagged Acte with Order 0. The code
        /// and label are always assigned, and a NULL becomes an empty string because
        /// DBNull.ToString returns "". The TTC price is assigned only when present, so a NULL price
        /// leaves the entity's default.
        /// </summary>
        public Entity.Podosat6Result Actes()
        {
            // The result and its typed list are created before the try block. When the connection
            // or query fails, the caller therefore still gets a non-null, empty List together with
            // the Exception.
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.P6Acte>();
            _result.Type = DataType.Acte;
            // Order is a plain number stored on the result. The loaders in this class use the
            // values 0 to 26, a different one in each, and these do not follow the DataType
            // numbering.
            _result.Order = 0;
            
            try
            {
                // The connection belongs to this call only; leaving the using block, normally or
                // through an exception, disposes it.
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM Acte", connectionOne))
                    {
                        // Opened after the command is built but before ExecuteReader, because
                        // executing a command needs an open connection.
                        connectionOne.Open();
                        // SELECT * returns the columns, which are then fetched by name. If a named
                        // column is absent, the indexer throws, the loop ends, and the catch below
                        // records the error while keeping the rows already added.
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.P6Acte obj = new P6Acte();
                            obj.CODE_ACTE = resulta["CODE_ACTE"].ToString();
                            obj.LIB_ACTE = resulta["LIB_ACTE"].ToString();
                            // Convert.ToDecimal throws on DBNull, so the price is converted only
                            // when the column holds a value.
                            if ( resulta["TTC_ACTE"] != DBNull.Value ) {
                                obj.TTC_ACTE = Convert.ToDecimal(resulta["TTC_ACTE"]);
                            }
                            // ItemCount is raised just before each Add, so after a normal run it
                            // equals the number of objects in List. A row that throws while being
                            // mapped is never added, and both values stop at the last complete
                            // row.
                            _result.ItemCount++;

                            (_result.List as List<Entity.P6Acte>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from opening the connection to converting a column, is stored here
                // instead of propagating, and the partly filled result is returned. Example: if
                // the third row fails to convert, List and ItemCount hold two rows and Exception
                // is set.
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads the BANQUE table as P6Bank objects, tagged Bank with Order 1. Each row holds an
        /// integer number and a label.
        /// </summary>
        public Entity.Podosat6Result Banks()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.P6Bank>();
            _result.Type = DataType.Bank;
            _result.Order = 1;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM BANQUE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.P6Bank obj = new P6Bank();
                            // NUM_BANQUE is converted without a DBNull check, so a row with a NULL
                            // number throws InvalidCastException and ends the read at that row.
                            // The label needs no check, because DBNull.ToString yields an empty
                            // string.
                            obj.NUM_BANQUE = Convert.ToInt32(resulta["NUM_BANQUE"]);
                            obj.LIB_BANQUE = resulta["LIB_BANQUE"].ToString();

                             
                            _result.ItemCount++;

                            (_result.List as List<Entity.P6Bank>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads the CIVILITE table into Civilite objects with Order 2. The result Type is
        /// DataType.Gender, which is not named after the table, so callers matching on Type must
        /// look for Gender.
        /// </summary>
        public Entity.Podosat6Result Civilite()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Civilite>();
            _result.Type = DataType.Gender;
            _result.Order = 2;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM CIVILITE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Civilite obj = new Civilite();
                            obj.LIB_CIVILITE = resulta["LIB_CIVILITE"].ToString();
                            // NUM_CIVILITE must be non-NULL and convertible to int. A NULL here
                            // ends the read with the rows read so far.
                            obj.NUM_CIVILITE = Convert.ToInt32(resulta["NUM_CIVILITE"]);


                            _result.ItemCount++;

                            (_result.List as List<Entity.Civilite>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads CUSTOM_CAPTIONS as P6CustomCaption objects, each holding a code, a family and one
        /// caption per language column (CS, EN, ES, FR). Rows are de-duplicated on the pair
        /// CAPT_CODE and CAPT_FAMILY: the first row read for a pair is kept and later ones are
        /// dropped. ItemCount counts only kept rows, so it can be lower than the table's row count.
        /// Tagged CustomCaption, Order 3.
        /// </summary>
        public Entity.Podosat6Result CustomCaptions()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.P6CustomCaption>();
            _result.Type = DataType.CustomCaption;
            _result.Order = 3;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM CUSTOM_CAPTIONS", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.P6CustomCaption obj = new P6CustomCaption();
                            obj.CAPT_CODE = resulta["CAPT_CODE"].ToString();
                            obj.CAPT_CS = resulta["CAPT_CS"].ToString();
                            obj.CAPT_EN = resulta["CAPT_EN"].ToString();
                            obj.CAPT_ES = resulta["CAPt_ES"].ToString();
                            obj.CAPT_FAMILY = resulta["CAPT_FAMILY"].ToString();
                            obj.CAPT_FR = resulta["CAPT_FR"].ToString();

                            // Scans the captions kept so far for the same code and family. String
                            // == is ordinal and case-sensitive, so "Ok" and "OK" count as
                            // different keys. The scan is linear, so the total work grows with the
                            // square of the number of rows.
                            var sameKey = (_result.List as List<Entity.P6CustomCaption>).Where(ro => ro.CAPT_CODE == obj.CAPT_CODE && ro.CAPT_FAMILY == obj.CAPT_FAMILY);
                            // Example: rows (A, F1), (A, F1), (A, F2) in that order keep two
                            // captions, (A, F1) from the first row and (A, F2). The second row is
                            // skipped and does not change ItemCount. NULL columns become empty
                            // strings, so two rows with a NULL code and the same family also
                            // collide.
                            if ( sameKey.Count() == 0 ) {
                                _result.ItemCount++;

                                (_result.List as List<Entity.P6CustomCaption>).Add(obj);
                            }
                            

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads the PROFESSION table into Profession objects with Order 4, using the lowercase
        /// DataType.profession member. NUM_PROFESSION must be non-NULL; a NULL label becomes an
        /// empty string.
        /// </summary>
        public Entity.Podosat6Result Profession()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Profession>();
            _result.Type = DataType.profession;
            _result.Order = 4;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM PROFESSION", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Profession obj = new Profession();
                            obj.LIB_PROFESSION = resulta["LIB_PROFESSION"].ToString();
                            obj.NUM_PROFESSION = Convert.ToInt32(resulta["NUM_PROFESSION"]);


                            _result.ItemCount++;

                            (_result.List as List<Entity.Profession>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads RDVSTATUS into RdvStatus objects with Order 5. CODE_STATUS is converted to int
        /// without a NULL check, so a NULL code ends the read with the exception recorded.
        /// </summary>
        public Entity.Podosat6Result RdvStatus()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.RdvStatus>();
            _result.Type = DataType.RdvStatus;
            _result.Order = 5;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM RDVSTATUS", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.RdvStatus obj = new RdvStatus();
                            obj.CODE_STATUS = Convert.ToInt32(resulta["CODE_STATUS"]);
                            obj.LIB_STATUS = resulta["LIB_STATUS"].ToString();


                            _result.ItemCount++;

                            (_result.List as List<Entity.RdvStatus>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads SPECIALITE into Specialite objects, tagged Speciality with Order 6. The number
        /// column is required; the label may be NULL and then becomes an empty string.
        /// </summary>
        public Entity.Podosat6Result Specialites()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Specialite>();
            _result.Type = DataType.Speciality;
            _result.Order = 6;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM SPECIALITE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Specialite obj = new Specialite();
                            obj.NUM_SPECIALITE = Convert.ToInt32(resulta["NUM_SPECIALITE"]);
                            obj.LIB_SPECIALITE = resulta["LIB_SPECIALITE"].ToString();

                            _result.ItemCount++;

                            (_result.List as List<Entity.Specialite>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads SPORTS into Sport objects with Order 7. The integer id is required, and the label
        /// is copied with ToString, so a NULL label becomes empty.
        /// </summary>
        public Entity.Podosat6Result Sports()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Sport>();
            _result.Type = DataType.Sport;
            _result.Order = 7;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM SPORTS", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Sport obj = new Sport();
                            obj.LIB_SPORT = resulta["LIB_SPORT"].ToString();
                            obj.NUM_SPORT = Convert.ToInt32(resulta["NUM_SPORT"]);


                            _result.ItemCount++;

                            (_result.List as List<Entity.Sport>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads RDVT as RDVT objects with Order 8. Unlike the other loaders, the query names its
        /// columns and supplies a default duration in SQL, so the C# side never sees a NULL
        /// DURATION.
        /// </summary>
        public Entity.Podosat6Result RdvT()
        {

            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.RDVT>();
            _result.Type = DataType.RdvT;
            _result.Order = 8;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    // COALESCE(DURATION, 15) replaces a NULL duration with 15 before the row
                    // reaches the reader: a type with DURATION NULL comes back as 15, and one with
                    // 20 stays 20. The alias keeps the column name DURATION for the indexer below.
                    using (FbCommand cmd = new FbCommand("SELECT CODE_TYPE, LIB_TYPE, COALESCE(DURATION, 15) AS DURATION FROM RDVT", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.RDVT obj = new RDVT();
                            obj.CODE_TYPE = Convert.ToInt32(resulta["CODE_TYPE"]);
                            obj.LIB_TYPE = resulta["LIB_TYPE"].ToString();
                            // Needs no DBNull check because of the COALESCE in the query.
                            // CODE_TYPE has no such default and must be non-NULL.
                            obj.DURATION = Convert.ToInt32(resulta["DURATION"]); 


                            _result.ItemCount++;

                            (_result.List as List<Entity.RDVT>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads RUBRIQUE into Rubrique objects with Order 9. Label and text are copied as strings,
        /// with NULL giving an empty string, and RUBRIQUE_ID must be present.
        /// </summary>
        public Entity.Podosat6Result Rubriques()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Rubrique>();
            _result.Order = 9;
            _result.Type = DataType.Rubrique;
            
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM RUBRIQUE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Rubrique obj = new Rubrique();
                            obj.LIB_RUBRIQUE = resulta["LIB_RUBRIQUE"].ToString();
                            obj.TEXTE_RUBRIQUE = resulta["TEXTE_RUBRIQUE"].ToString();
                            obj.RUBRIQUE_ID = Convert.ToInt32(resulta["RUBRIQUE_ID"]);


                            _result.ItemCount++;

                            (_result.List as List<Entity.Rubrique>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads PATHOLOGIE into Pathologie objects with Order 10. Colour and name are optional,
        /// and a NULL leaves the entity's default rather than zero or an empty string. Only
        /// PATHOLOGIE_ID is required.
        /// </summary>
        public Entity.Podosat6Result Pathologies()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Pathologie>();
            _result.Type = DataType.Pathologie;
            _result.Order = 10;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM PATHOLOGIE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Pathologie obj = new Pathologie();
                            // COULEUR is skipped when NULL because Convert.ToInt32(DBNull.Value)
                            // throws.
                            if (resulta["COULEUR"] != DBNull.Value)
                            {
                                obj.COULEUR = Convert.ToInt32(resulta["COULEUR"]);
                            }
                            // The explicit check means a NULL name keeps the entity's default
                            // instead of becoming "", as it would through ToString alone.
                            if ( resulta["PATHOLOGIE"] != DBNull.Value) {
                                obj.PATHOLOGIE = resulta["PATHOLOGIE"].ToString();
                            }
                            
                            obj.PATHOLOGIE_ID = Convert.ToInt32(resulta["PATHOLOGIE_ID"]);


                            _result.ItemCount++;

                            (_result.List as List<Entity.Pathologie>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }



        /// <summary>
        /// Loads PEDICURIEDIVERS into PedicurieDivers objects with Order 11. NAME may be NULL and
        /// becomes an empty string; N_PEDICURIEDIVERS is required.
        /// </summary>
        public Entity.Podosat6Result PedicurieDivers()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.PedicurieDivers>();
            _result.Order = 11;
            _result.Type = DataType.PedicurieDivers;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM PEDICURIEDIVERS", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.PedicurieDivers obj = new PedicurieDivers();
                            obj.NAME = resulta["NAME"].ToString();
                            obj.N_PEDICURIEDIVERS = Convert.ToInt32(resulta["N_PEDICURIEDIVERS"]);



                            _result.ItemCount++;

                            (_result.List as List<Entity.PedicurieDivers>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads MOTIF into Motif objects with Order 12. MOTIF_ID and RUBRIQUE_ID are both
        /// converted without a NULL check, so each row needs both; LIB_MOTIF is copied as a string.
        /// </summary>
        public Entity.Podosat6Result Motifs()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Motif>();
            _result.Type = DataType.Motif;
            _result.Order = 12;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM MOTIF", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Motif obj = new Motif();
                            obj.LIB_MOTIF = resulta["LIB_MOTIF"].ToString();

                            obj.MOTIF_ID = Convert.ToInt32(resulta["MOTIF_ID"]);
                            obj.RUBRIQUE_ID = Convert.ToInt32(resulta["RUBRIQUE_ID"]);


                            _result.ItemCount++;

                            (_result.List as List<Entity.Motif>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }




        /// <summary>
        /// Loads MEDECIN into Medecin objects with Order 13. Every column except NUM_MEDECIN is
        /// checked for NULL first, so a sparse row still loads and its missing fields keep their
        /// defaults. Only a NULL or non-numeric NUM_MEDECIN stops the read.
        /// </summary>
        public Entity.Podosat6Result Medecins()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Medecin>();
            _result.Type = DataType.Medecin;
            _result.Order = 13;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM MEDECIN", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            // ToString turns any non-NULL value into its string form, whatever the
                            // column type.
                            Entity.Medecin obj = new Medecin();
                            if ( resulta["ADRESSE1"] != DBNull.Value ) {
                                obj.ADRESSE1 = resulta["ADRESSE1"].ToString();
                            }
                            if ( resulta["ADRESSE2"] != DBNull.Value) {
                                obj.ADRESSE2 = resulta["ADRESSE2"].ToString();
                            }
                            if ( resulta["CIVILITE"] != DBNull.Value) {
                                obj.CIVILITE = resulta["CIVILITE"].ToString();
                            }
                            if ( resulta["CODE_P"] != DBNull.Value) {
                                obj.CODE_P = resulta["CODE_P"].ToString();
                            }
                            if ( resulta["EMAIL"] != DBNull.Value ) {
                                obj.EMAIL = resulta["EMAIL"].ToString();
                            }
                            if ( resulta["FAX"] != DBNull.Value ) {
                                obj.FAX = resulta["FAX"].ToString();
                            }
                            if ( resulta["LOGO"] != DBNull.Value) {
                                obj.LOGO = resulta["LOGO"].ToString();
                            }
                            if ( resulta["MEMO"] != DBNull.Value) {
                                obj.MEMO = resulta["MEMO"].ToString();
                            }
                            if ( resulta["NAGREMNT"] != DBNull.Value) {
                                obj.NAGREMNT = resulta["NAGREMNT"].ToString();
                            }
                            if ( resulta["NOM"] != DBNull.Value) {
                                obj.NOM = resulta["NOM"].ToString();
                            }
                            if ( resulta["PRENOM"] != DBNull.Value) {
                                obj.PRENOM = resulta["PRENOM"].ToString();
                            }
                            
                            // The only unconditional conversion in this mapping; NUM_MEDECIN must
                            // be present and convertible to int.
                            obj.NUM_MEDECIN = Convert.ToInt32(resulta["NUM_MEDECIN"]);
                            if ( resulta["NUM_SPECIALITE"] != DBNull.Value) {
                                obj.NUM_SPECIALITE = Convert.ToInt32(resulta["NUM_SPECIALITE"]);
                            }
                            if ( resulta["NUM_VILLE"] != DBNull.Value) {
                                obj.NUM_VILLE = Convert.ToInt32(resulta["NUM_VILLE"]);
                            }
                            if ( resulta["TEL1"] != DBNull.Value) {
                                obj.TEL1 = resulta["TEL1"].ToString();
                            }
                            if ( resulta["TEL2"] != DBNull.Value) {
                                obj.TEL2 = resulta["TEL2"].ToString();
                            }
                            if ( resulta["TYPE"] != DBNull.Value) {
                                obj.TYPE = resulta["TYPE"].ToString();
                            }
                            if ( resulta["VILLE"] != DBNull.Value) {
                                obj.VILLE = resulta["VILLE"].ToString();
                            }
                            
                             
                            _result.ItemCount++;

                            (_result.List as List<Entity.Medecin>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        

        /// <summary>
        /// Loads PRATICIEN into Praticien objects with Order 14. The mapping matches the one in
        /// Medecins, plus COULEUR, LOGIN and PASSWORD, and every column except NUM_PRATICIEN is
        /// NULL-checked. After mapping, each practitioner gets a CULTURE from a separate lookup
        /// keyed on NUM_PRATICIEN.
        /// </summary>
        public Entity.Podosat6Result Praticiens()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Praticien>();
            _result.Order = 14;
            _result.Type = DataType.Practicionner;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM PRATICIEN", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Praticien obj = new Praticien();
                            if (resulta["ADRESSE1"] != DBNull.Value) {
                                obj.ADRESSE1 = resulta["ADRESSE1"].ToString();
                            }
                            if ( resulta["ADRESSE2"] != DBNull.Value) {
                                obj.ADRESSE2 = resulta["ADRESSE2"].ToString();
                            }
                            if ( resulta["CIVILITE"] != DBNull.Value) {
                                obj.CIVILITE = resulta["CIVILITE"].ToString();
                            }
                            if ( resulta["CODE_P"] != DBNull.Value) {
                                obj.CODE_P = resulta["CODE_P"].ToString();
                            }
                            if ( resulta["COULEUR"] != DBNull.Value) {
                                obj.COULEUR = Convert.ToInt32(resulta["COULEUR"]);
                            }
                            if ( resulta["EMAIL"] != DBNull.Value) {
                                obj.EMAIL = resulta["EMAIL"].ToString();
                            }
                            if ( resulta["FAX"] != DBNull.Value) {
                                obj.FAX = resulta["FAX"].ToString();
                            }
                            if ( resulta["LOGIN"] != DBNull.Value) {
                                obj.LOGIN = resulta["LOGIN"].ToString();
                            }
                            if ( resulta["LOGO"] != DBNull.Value) {
                                obj.LOGO = resulta["LOGO"].ToString();
                            }
                            if ( resulta["MEMO"] != DBNull.Value) {
                                obj.MEMO = resulta["MEMO"].ToString();
                            }
                            if ( resulta["NAGREMNT"] != DBNull.Value) {
                                obj.NAGREMNT = resulta["NAGREMNT"].ToString();
                            }
                            if ( resulta["NOM"] != DBNull.Value) {
                                obj.NOM = resulta["NOM"].ToString();
                            }
                            
                            // Read unconditionally and before the culture lookup below, which uses
                            // it as the USER_ID key.
                            obj.NUM_PRATICIEN = Convert.ToInt32(resulta["NUM_PRATICIEN"]);
                            if ( resulta["NUM_SPECIALITE"] != DBNull.Value) {
                                obj.NUM_SPECIALITE = Convert.ToInt32(resulta["NUM_SPECIALITE"]);
                            }
                            if ( resulta["NUM_VILLE"] != DBNull.Value) {
                                obj.NUM_VILLE = Convert.ToInt32(resulta["NUM_VILLE"]);
                            }
                            if ( resulta["PASSWORD"] != DBNull.Value) {
                                obj.PASSWORD = resulta["PASSWORD"].ToString();
                            }
                            if ( resulta["TYPE"] != DBNull.Value) {
                                obj.TYPE = resulta["TYPE"].ToString();
                            }
                            if ( resulta["VILLE"] != DBNull.Value) {
                                obj.VILLE = resulta["VILLE"].ToString();
                            }
                            
                            // Runs one extra query per practitioner, on its own connection, while
                            // this reader stays open, so n practitioners cost n + 1 queries. The
                            // helper catches its own errors, so a failed lookup gives "fr" instead
                            // of ending the practitioner list.
                            obj.CULTURE = ReturnCultureOfPracticioner(obj.NUM_PRATICIEN);
                            _result.ItemCount++;

                            (_result.List as List<Entity.Praticien>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Returns a two-letter lowercase culture code for one practitioner, taken from the first
        /// two characters of USER_CULTURE for the matching USER_ID. Every other case gives "fr": no
        /// row, an empty or NULL value, or any exception. Examples: "EN-us" gives "en", and "fr-FR"
        /// gives "fr"; a one-letter value such as "e" makes Substring throw, and the catch turns
        /// that into "fr".
        /// </summary>
        private string ReturnCultureOfPracticioner(int id) {
            string cul = string.Empty;
            try {
               using (FbConnection connectionOne = new FbConnection(connectionString)) {
                    // ExecuteScalar below takes only the first column of the first row. If several
                    // rows share a USER_ID only one is used, and with no ORDER BY the database
                    // decides which.
                    using ( FbCommand cmd = new FbCommand("SELECT USER_CULTURE FROM CULTURE_UTILISATEUR WHERE USER_ID = @ID" , connectionOne) ) {
                        connectionOne.Open();
                        // The id is bound as a parameter rather than pasted into the SQL text.
                        // Adding it after Open works because parameters are only read when the
                        // command executes.
                        cmd.Parameters.AddWithValue("@ID", id);
                        var cultureOfUser = cmd.ExecuteScalar();
                        // ExecuteScalar returns null when the query yields no row. A NULL column
                        // comes back as DBNull.Value instead, which is not null; its ToString is
                        // "", so the empty-string test below handles it.
                        if ( cultureOfUser != null ) {
                            cul = cultureOfUser.ToString();
                            if ( !string.IsNullOrEmpty(cul)) {
                                // Substring(0, 2) needs at least two characters: "de-DE" becomes
                                // "de" and "IT" becomes "it". A single character throws
                                // ArgumentOutOfRangeException, which the catch handles. ToLower
                                // here uses the current culture.
                                cul = cul.Substring(0, 2).ToLower();
                            }
                            else {
                                cul = "fr";
                            }
                        }
                        else {
                            cul = "fr";
                        }
                    }
                }
            }
            catch ( Exception ex ) {
                // Every exception, including a failed connection, ends in the French default, so
                // callers of this helper never see an error.
                cul = "fr";
            }
            

            return cul;
        }


        /// <summary>
        /// Loads PATIENTS into Patients objects with Order 15; this is the widest mapping in the
        /// class. Every column is NULL-checked except N_CLIENT, so most missing values leave the
        /// entity's defaults. Strings go through Convert.ToString, dates through
        /// Convert.ToDateTime, and numbers through Convert.ToInt32.
        /// </summary>
        public Entity.Podosat6Result Patients()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Patients>();
            _result.Type = DataType.Patient;
            _result.Order = 15;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM PATIENTS", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            // A new Patients object is built for each row, so properties left
                            // unset by NULL columns keep their initial values and are never
                            // carried over from the previous patient.
                            Entity.Patients obj = new Patients();
                            if ( resulta["BATIMENT"] != DBNull.Value) {
                                obj.BATIMENT = Convert.ToString(resulta["BATIMENT"]);
                            }
                            if ( resulta["CIVILITE"] != DBNull.Value) {
                                obj.CIVILITE = Convert.ToString(resulta["CIVILITE"]);
                            }
                            if ( resulta["CODEVILLE"] != DBNull.Value) {
                                obj.CODEVILLE = Convert.ToString(resulta["CODEVILLE"]);
                            }
                            if ( resulta["CODE_POSTAL"] != DBNull.Value) {
                                obj.CODE_POSTAL = Convert.ToString(resulta["CODE_POSTAL"]);
                            }
                            if ( resulta["DATE_RAPPEL"] != DBNull.Value) {
                                // Convert.ToDateTime returns a DateTime unchanged when the reader
                                // already gives one. If the column came back as text, it would be
                                // parsed with the current culture.
                                obj.DATE_RAPPEL = Convert.ToDateTime(resulta["DATE_RAPPEL"]);
                            }
                            if ( resulta["D_NAISSANCE"] != DBNull.Value) {
                                obj.D_NAISSANCE = Convert.ToDateTime(resulta["D_NAISSANCE"]);
                            }
                            if ( resulta["EMAIL"] != DBNull.Value) {
                                obj.EMAIL = Convert.ToString(resulta["EMAIL"]);
                            }
                            if ( resulta["ENVORER"] != DBNull.Value) {
                                obj.ENVORER = Convert.ToString(resulta["ENVORER"]);
                            }
                            if ( resulta["ID_EPODO"] != DBNull.Value) {
                                obj.ID_EPODO = Convert.ToInt32(resulta["ID_EPODO"]);
                            }
                            if ( resulta["MEDECIN_1"] != DBNull.Value) {
                                obj.MEDECIN_1 = Convert.ToString(resulta["MEDECIN_1"]);
                            }
                            if ( resulta["MEDECIN_2"] != DBNull.Value) {
                                obj.MEDECIN_2 = Convert.ToString(resulta["MEDECIN_2"]);
                            }
                            if ( resulta["MEMO"] != DBNull.Value) {
                                obj.MEMO = Convert.ToString(resulta["MEMO"]);
                            }
                            if ( resulta["MEMOI"] != DBNull.Value) {
                                obj.MEMOI = Convert.ToString(resulta["MEMOI"]);
                            }
                            if ( resulta["MEMO_CLE"] != DBNull.Value) {
                                obj.MEMO_CLE = Convert.ToString(resulta["MEMO_CLE"]);
                            }
                            if ( resulta["MOTIF_RAPPEL"] != DBNull.Value) {
                                obj.MOTIF_RAPPEL = Convert.ToString(resulta["MOTIF_RAPPEL"]);
                            }
                            if ( resulta["NOM"] != DBNull.Value) {
                                obj.NOM = Convert.ToString(resulta["NOM"]);
                            }
                            if ( resulta["NOM_A"] != DBNull.Value) {
                                obj.NOM_A = Convert.ToString(resulta["NOM_A"]);
                            }
                            if ( resulta["NUM_MEDECIN1"] != DBNull.Value) {
                                obj.NUM_MEDECIN1 = Convert.ToInt32(resulta["NUM_MEDECIN1"]);
                            }
                            if ( resulta["NUM_MEDECIN2"] != DBNull.Value) {
                                obj.NUM_MEDECIN2 = Convert.ToInt32(resulta["NUM_MEDECIN2"]);
                            }
                            if ( resulta["NUM_MEDECIN3"] != DBNull.Value) {
                                obj.NUM_MEDECIN3 = Convert.ToInt32(resulta["NUM_MEDECIN3"]);
                            }
                            if ( resulta["NUM_PRATICIEN"] != DBNull.Value) {
                                obj.NUM_PRATICIEN = Convert.ToInt32(resulta["NUM_PRATICIEN"]);
                            }
                            if ( resulta["NUM_PROFESSION"] != DBNull.Value) {
                                obj.NUM_PROFESSION = Convert.ToInt32(resulta["NUM_PROFESSION"]);
                            }
                            if ( resulta["NUM_SPORT1"] != DBNull.Value) {
                                obj.NUM_SPORT1 = Convert.ToInt32(resulta["NUM_SPORT1"]);
                            }
                            if ( resulta["NUM_SPORT2"] != DBNull.Value) {
                                obj.NUM_SPORT2 = Convert.ToInt32(resulta["NUM_SPORT2"]);
                            }
                            if ( resulta["NUM_VILLE"] != DBNull.Value) {
                                obj.NUM_VILLE = Convert.ToInt32(resulta["NUM_VILLE"]);
                            }
                            
                            // N_CLIENT is the only unconditional conversion. A NULL or non-numeric
                            // client number stops the whole read, and the patients read so far are
                            // kept.
                            obj.N_CLIENT = Convert.ToInt32(resulta["N_CLIENT"]);
                            
                            if ( resulta["POIDS"] != DBNull.Value) {
                                // Convert.ToInt32 rounds a fractional value to the nearest
                                // integer, with ties going to the even one: 72.5 becomes 72 and
                                // 73.5 becomes 74. A string value must parse as a whole number.
                                obj.POIDS = Convert.ToInt32(resulta["POIDS"]);
                            }
                            if ( resulta["POINTURE"] != DBNull.Value) {
                                obj.POINTURE = Convert.ToInt32(resulta["POINTURE"]);
                            }
                            if ( resulta["PRENOM"] != DBNull.Value) {
                                obj.PRENOM = Convert.ToString(resulta["PRENOM"]);
                            }
                            if ( resulta["PRENOM_A"] != DBNull.Value) {
                                obj.PRENOM_A = Convert.ToString(resulta["PRENOM_A"]);
                            }
                            if ( resulta["PROFESSION"] != DBNull.Value) {
                                obj.PROFESSION = Convert.ToString(resulta["PROFESSION"]);
                            }
                            if ( resulta["REMEMBER"] != DBNull.Value) {
                                obj.REMEMBER = Convert.ToString(resulta["REMEMBER"]);
                            }
                            if ( resulta["RQUE1"] != DBNull.Value) {
                                obj.RQUE1 = Convert.ToString(resulta["RQUE1"]);
                            }
                            if ( resulta["RQUE2"] != DBNull.Value) {
                                obj.RQUE2 = Convert.ToString(resulta["RQUE2"]);
                            }
                            if ( resulta["RQUE3"] != DBNull.Value) {
                                obj.RQUE3 = Convert.ToString(resulta["RQUE3"]);
                            }
                            if ( resulta["RQUE4"] != DBNull.Value) {
                                obj.RQUE4 = Convert.ToString(resulta["RQUE4"]);
                            }
                            if ( resulta["RQUE5"] != DBNull.Value) {
                                obj.RQUE5 = Convert.ToString(resulta["RQUE5"]);
                            }
                            if ( resulta["RQUE6"] != DBNull.Value) {
                                obj.RQUE6 = Convert.ToString(resulta["RQUE6"]);
                            }
                            if ( resulta["RQUE7"] != DBNull.Value) {
                                obj.RQUE7 = Convert.ToString(resulta["RQUE7"]);
                            }
                            if ( resulta["RQUE8"] != DBNull.Value) {
                                obj.RQUE8 = Convert.ToString(resulta["RQUE8"]);
                            }
                            if ( resulta["RQUE9"] != DBNull.Value) {
                                obj.RQUE9 = Convert.ToString(resulta["RQUE9"]);
                            }
                            if ( resulta["RQUE10"] != DBNull.Value) {
                                obj.RQUE10 = Convert.ToString(resulta["RQUE10"]);
                            }
                            if ( resulta["RUE"] != DBNull.Value) {
                                obj.RUE = Convert.ToString(resulta["RUE"]);
                            }
                            if ( resulta["SENTTOFREESTEP"] != DBNull.Value) {
                                obj.SENTTOFREESTEP = Convert.ToString(resulta["SENTTOFREESTEP"]);
                            }
                            if ( resulta["SEX"] != DBNull.Value) {
                                obj.SEX = Convert.ToString(resulta["SEX"]);
                            }
                            if ( resulta["SPORT_1"] != DBNull.Value) {
                                obj.SPORT_1 = Convert.ToString(resulta["SPORT_1"]);
                            }
                            if ( resulta["SPORT_2"] != DBNull.Value) {
                                obj.SPORT_2 = Convert.ToString(resulta["SPORT_2"]);
                            }
                            if ( resulta["TEL_1"] != DBNull.Value) {
                                obj.TEL_1 = Convert.ToString(resulta["TEL_1"]);
                            }
                            if ( resulta["TEL_2"] != DBNull.Value) {
                                obj.TEL_2 = Convert.ToString(resulta["TEL_2"]);
                            }

                            _result.ItemCount++;

                            (_result.List as List<Entity.Patients>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads the RDV table into RDV objects with Order 16. The date and time columns are
        /// converted without NULL checks. The duration is not read from the table; it is computed
        /// from the start and end times.
        /// </summary>
        public Entity.Podosat6Result RDVs()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.RDV>();
            _result.Order = 16;
            _result.Type = DataType.RDV;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM RDV", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.RDV obj = new Entity.RDV();
                            // DATE_RDV, STARTTIME and ENDTIME are all required; a NULL in any of
                            // them throws and ends the read.
                            obj.DATE_RDV = Convert.ToDateTime(resulta["DATE_RDV"]);

                            obj.STARTTIME = Convert.ToDateTime(resulta["STARTTIME"]);

                            obj.ENDTIME = Convert.ToDateTime(resulta["ENDTIME"]);
                            // Only a positive span counts as a real duration; an end time equal to
                            // or before the start time falls back to 30 minutes.
                            if ( obj.ENDTIME > obj.STARTTIME) {
                                // TotalMinutes is a double that Convert.ToInt32 rounds to nearest,
                                // with ties going to even. For example, 09:00 to 09:45 gives 45,
                                // 09:00 to 09:44:30 (44.5 minutes) gives 44, and 09:00 to 09:45:30
                                // (45.5 minutes) gives 46.
                                obj.DURATION = Convert.ToInt32((obj.ENDTIME - obj.STARTTIME).TotalMinutes);
                            }
                            else {
                                // Example: start 10:00 with end 10:00, or with end 09:50, gives
                                // DURATION 30.
                                obj.DURATION = 30;
                            }

                            // A direct cast, not a conversion. It works only when the reader
                            // returns a TimeSpan for HEURE_RDV; a NULL (DBNull) throws
                            // InvalidCastException and ends the read through the catch.
                            obj.HEURE_RDV = (TimeSpan)resulta["HEURE_RDV"];
                            if ( resulta["NOTES"] != null) {
                                obj.NOTES = resulta["NOTES"].ToString();
                            }
                            

                            // The practitioner, client and appointment numbers are all required
                            // integers.
                            obj.NUM_PRATICIEN = Convert.ToInt32(resulta["NUM_PRATICIEN"]);
                            obj.N_CLIENT = Convert.ToInt32(resulta["N_CLIENT"]);
                            obj.N_RDV = Convert.ToInt32(resulta["N_RDV"]);

                            // Only a non-NULL summary is copied; otherwise RESUMER keeps its
                            // default.
                            if ( resulta["Resumer"] != DBNull.Value) {
                                obj.RESUMER = resulta["Resumer"].ToString();
                            }

                            // STATUT and SUBJECT are copied as strings without checks, so a NULL
                            // becomes an empty string.
                            obj.STATUT = resulta["STATUT"].ToString();
                            obj.SUBJECT = resulta["SUBJECT"].ToString();


                            _result.ItemCount++;

                            (_result.List as List<Entity.RDV>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }


        /// <summary>
        /// Loads LRDVACT into LRDVActe objects with Order 17. No column is NULL-checked. The text
        /// columns become empty strings on NULL, but the integer and decimal columns (line,
        /// patient, practitioner, appointment, prices, quantity) all throw on NULL and end the
        /// read.
        /// </summary>
        public Entity.Podosat6Result LRDVActs()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.LRDVActe>();
            _result.Type = DataType.LRDVAct;
            _result.Order = 17;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM LRDVACT", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.LRDVActe obj = new Entity.LRDVActe();
                            obj.BANQUE = resulta["BANQUE"].ToString();
                            obj.CODE_ACTE = resulta["CODE_ACTE"].ToString();
                            obj.DESIG_LIGNE = resulta["DESIG_LIGNE"].ToString();
                            obj.NUM_LIGNE = Convert.ToInt32(resulta["NUM_LIGNE"]);
                            obj.N_PATIENT = Convert.ToInt32(resulta["N_PATIENT"]);
                            obj.N_PRATICIEN = Convert.ToInt32(resulta["N_PRATICIEN"]);
                            obj.N_RDV = Convert.ToInt32(resulta["N_RDV"]);
                            // Both prices go through Convert.ToDecimal, keeping exact decimal
                            // values. The net price is read from its own column, not derived from
                            // the gross price or the quantity.
                            obj.PRIX_TTC = Convert.ToDecimal(resulta["PRIX_TTC"]);
                            obj.PRIX_TTC_NET = Convert.ToDecimal(resulta["PRIX_TTC_NET"]);
                            obj.REGLEMENT = resulta["REGLEMENT"].ToString();
                            obj.QTE = Convert.ToInt32(resulta["QTE"]);
                            _result.ItemCount++;

                            (_result.List as List<Entity.LRDVActe>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads INTERROGATOIRE into Interrogatoire objects with Order 18. INTERROGATOIRE_ID, N_RDV
        /// and RUBRIQUE_ID are required integers. MOTIF is copied as text, so it holds a string
        /// rather than a numeric id.
        /// </summary>
        public Entity.Podosat6Result Interrogatoires()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Interrogatoire>();
            _result.Order = 18;
            _result.Type = DataType.Interrogatoire;

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM INTERROGATOIRE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.Interrogatoire obj = new Entity.Interrogatoire();
                            obj.INTERROGATOIRE_ID = Convert.ToInt32(resulta["INTERROGATOIRE_ID"]);
                            obj.MOTIF = resulta["MOTIF"].ToString();


                            obj.N_RDV = Convert.ToInt32(resulta["N_RDV"]);
                            obj.RUBRIQUE_ID = Convert.ToInt32(resulta["RUBRIQUE_ID"]);

                            _result.ItemCount++;

                            (_result.List as List<Entity.Interrogatoire>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads LECTURE_CARTE into LectureCarte objects. Every column is NULL-checked, so a NULL
        /// never stops this read; only a query error or a non-NULL date that fails to convert can.
        /// </summary>
        public Entity.Podosat6Result LectureCartes()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.LectureCarte>();
            _result.Type = DataType.LectureCarte;
            // Order is 26, the highest value in this class, while DataType.LectureCarte is 16; the
            // two numbers are independent.
            _result.Order = 26;
            try
            {

                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    using (FbCommand cmd = new FbCommand("SELECT * FROM LECTURE_CARTE", connectionOne))
                    {
                        connectionOne.Open();
                        FbDataReader resulta = cmd.ExecuteReader();
                        while (resulta.Read())
                        {
                            Entity.LectureCarte obj = new LectureCarte();
                            if ( resulta["ADRESSE1"] != DBNull.Value) {
                                obj.ADRESSE1 = resulta["ADRESSE1"].ToString();
                            }
                            if (resulta["ADRESSE2"] != DBNull.Value) {
                                obj.ADRESSE2 = resulta["ADRESSE2"].ToString();
                            }
                            if ( resulta["ADRESSE3"] != DBNull.Value) {
                                obj.ADRESSE3 = resulta["ADRESSE3"].ToString();
                            }
                            if ( resulta["ADRESSE4"] != DBNull.Value) {
                                obj.ADRESSE4 = resulta["ADRESSE4"].ToString();
                            }
                            if ( resulta["ADRESSE5"] != DBNull.Value) {
                                obj.ADRESSE5 = resulta["ADRESSE5"].ToString();
                            }
                            if ( resulta["CAISSERATTACHEMENT"] != DBNull.Value) {
                                obj.CAISSERATTACHEMENT = resulta["CAISSERATTACHEMENT"].ToString();
                            }
                            if ( resulta["CENTREGESTIONNAIRE"] != DBNull.Value) {
                                obj.CENTREGESTIONNAIRE = resulta["CENTREGESTIONNAIRE"].ToString();
                            }
                            if ( resulta["CODEGESTION"] != DBNull.Value) {
                                obj.CODEGESTION = resulta["CODEGESTION"].ToString();
                            }
                            if ( resulta["CODEREGIME"] != DBNull.Value) {
                                obj.CODEREGIME = resulta["CODEREGIME"].ToString();
                            }
                            if ( resulta["DATECERTIFICATION"] != DBNull.Value) {
                                // Both date columns go through Convert.ToDateTime, and a non-NULL
                                // value that is not a date makes it throw.
                                obj.DATECERTIFICATION = Convert.ToDateTime(resulta["DATECERTIFICATION"]);
                            }
                            if ( resulta["INTEGRITEDONNEES"] != DBNull.Value) {
                                obj.INTEGRITEDONNEES = resulta["INTEGRITEDONNEES"].ToString();
                            }
                            if ( resulta["NAISSANCE"] != DBNull.Value) {
                                obj.NAISSANCE = Convert.ToDateTime(resulta["NAISSANCE"]);
                            }
                            if ( resulta["NIR"] != DBNull.Value) {
                                obj.NIR = resulta["NIR"].ToString();
                            }
                            if ( resulta["NIRCERTIFIE"] != DBNull.Value) {
                                obj.NIRCERTIFIE = resulta["NIRCERTIFIE"].ToString();
                            }
                            if ( resulta["NOMPATRONOMIQUE"] != DBNull.Value) {
                                obj.NOMPATRONOMIQUE = resulta["NOMPATRONOMIQUE"].ToString();
                            }
                            if ( resulta["NOMUSUEL"] != DBNull.Value) {
                                obj.NOMUSUEL = resulta["NOMUSUEL"].ToString();
                            }
                            if ( resulta["PRENOMUSUEL"] != DBNull.Value) {
                                obj.PRENOMUSUEL = resulta["PRENOMUSUEL"].ToString();
                            }
                            if ( resulta["QUALITEBENEFICIAIRE"] != DBNull.Value) {
                                obj.QUALITEBENEFICIAIRE = resulta["QUALITEBENEFICIAIRE"].ToString();
                            }
                            if ( resulta["RANGDENAISSANCE"] != DBNull.Value) {
                                obj.RANGDENAISSANCE = resulta["RANGDENAISSANCE"].ToString();
                            }


                            _result.ItemCount++;

                            (_result.List as List<Entity.LectureCarte>).Add(obj);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Loads EX_CHAUSSURE into Ex_Chaussure objects with Order 19. The loaders whose names
        /// start with Ex_ share this shape: the command is created without a using, a single object
        /// variable is reassigned for each row, and each row is fully mapped before it is added.
        /// </summary>
        public Entity.Podosat6Result Ex_Chaussures()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_Chaussure>();
            _result.Type = DataType.Chaussure;
            _result.Order = 19;
            try
            {

                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand(" SELECT * FROM EX_CHAUSSURE", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    // Declared outside the loop but given a new instance on each row, so every
                    // list entry is a distinct object.
                    Entity.Ex_Chaussure obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_Chaussure();
                        if ( resultReader["CEXTERN"] != DBNull.Value) {
                            obj.CEXTERN = resultReader["CEXTERN"].ToString();
                        }
                        if ( resultReader["CINTERN"] != DBNull.Value) {
                            obj.CINTERN = resultReader["CINTERN"].ToString();
                        }
                        if ( resultReader["EMPEIGNE"] != DBNull.Value) {
                            obj.EMPEIGNE = resultReader["EMPEIGNE"].ToString();
                        }
                        if ( resultReader["EXTERNE"] != DBNull.Value) {
                            obj.EXTERNE = resultReader["EXTERNE"].ToString();
                        }
                        if ( resultReader["EXTERNEBAS"] != DBNull.Value) {
                            obj.EXTERNEBAS = resultReader["EXTERNEBAS"].ToString();
                        }
                        if ( resultReader["INTERNE"] != DBNull.Value) {
                            obj.INTERNE = resultReader["INTERNE"].ToString();
                        }
                        if ( resultReader["INTERNEBAS"] != DBNull.Value) {
                            obj.INTERNEBAS = resultReader["INTERNEBAS"].ToString();
                        }
                        if ( resultReader["MEDIAL"] != DBNull.Value) {
                            obj.MEDIAL = resultReader["MEDIAL"].ToString();
                        }
                        if ( resultReader["MEDIALBAS"] != DBNull.Value) {
                            obj.MEDIALBAS = resultReader["MEDIALBAS"].ToString();
                        }
                        // N_EX_CHAUSSURE is optional here, while N_RDV just below is required; a
                        // NULL appointment number ends the read.
                        if ( resultReader["N_EX_CHAUSSURE"] != DBNull.Value) {
                            obj.N_EX_CHAUSSURE = Convert.ToInt32(resultReader["N_EX_CHAUSSURE"]);
                        }
                        obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        if ( resultReader["PRONATION"] != DBNull.Value) {
                            obj.PRONATION = resultReader["PRONATION"].ToString();
                        }
                        if ( resultReader["SUPINATION"] != DBNull.Value) {
                            obj.SUPINATION = resultReader["SUPINATION"].ToString();
                        }
                        if ( resultReader["REMARQUES"] != DBNull.Value) {
                            obj.REMARQUES = resultReader["REMARQUES"].ToString();
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            // The UPDATEDDATE column maps to the mixed-case UpdatedDate property,
                            // while the other columns map to upper-case property names.
                            obj.UpdatedDate = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }
                        

                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_Chaussure>).Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }



        /// <summary>
        /// Loads EX_FILAPLOMB into Ex_FilAPlomb objects with Order 20. Every column is
        /// NULL-checked, including N_RDV and the record number, so a NULL never stops this read.
        /// The fifteen NORM_LxMy columns (x from 1 to 5, y from 1 to 3) are copied one to one as
        /// strings.
        /// </summary>
        public Entity.Podosat6Result Ex_FilAPlombs()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_FilAPlomb>();
            _result.Type = DataType.FilAPlomb;
            _result.Order = 20;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand(" SELECT * FROM EX_FILAPLOMB", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    Entity.Ex_FilAPlomb obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_FilAPlomb();
                        if ( resultReader["BASSIN"] != DBNull.Value) {
                            obj.BASSIN = resultReader["BASSIN"].ToString();
                        }
                        if ( resultReader["CEINTUREPELVIENNE"] != DBNull.Value) {
                            obj.CEINTUREPELVIENNE = resultReader["CEINTUREPELVIENNE"].ToString();
                        }
                        if ( resultReader["CEINTURESCAPULAIRE"] != DBNull.Value) {
                            obj.CEINTURESCAPULAIRE = resultReader["CEINTURESCAPULAIRE"].ToString();
                        }
                        if ( resultReader["CREATEDBY"] != DBNull.Value) {
                            // The audit fields here use mixed-case property names (CreatedBy,
                            // CreatedDate, UpdatedBy, UpdatedDate), unlike the upper-case ones in
                            // Ex_Appareillage, Ex_Marche, Ex_Podoscopique and Ex_Face_Dos.
                            obj.CreatedBy = Convert.ToInt32(resultReader["CREATEDBY"]);
                        }
                        if ( resultReader["CREATEDDATE"] != DBNull.Value) {
                            obj.CreatedDate = Convert.ToDateTime(resultReader["CREATEDDATE"]);
                        }
                        if ( resultReader["FLEXUM"] != DBNull.Value) {
                            obj.FLEXUM = resultReader["FLEXUM"].ToString();
                        }
                        if ( resultReader["N_EX_FILAPLOMB"] != DBNull.Value) {
                            obj.N_EX_FILAPLOMB = Convert.ToInt32(resultReader["N_EX_FILAPLOMB"]);
                        }
                        // N_RDV is optional in this loader; a NULL leaves the property at the
                        // entity's default instead of throwing.
                        if ( resultReader["N_RDV"] != DBNull.Value) {
                            obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        }
                        if ( resultReader["NORM_L1M1"] != DBNull.Value) {
                            obj.NORM_L1M1 = resultReader["NORM_L1M1"].ToString();
                        }
                        if ( resultReader["NORM_L1M2"] != DBNull.Value) {
                            obj.NORM_L1M2 = resultReader["NORM_L1M2"].ToString();
                        }
                        if ( resultReader["NORM_L1M3"] != DBNull.Value) {
                            obj.NORM_L1M3 = resultReader["NORM_L1M3"].ToString();
                        }
                        if ( resultReader["NORM_L2M1"] != DBNull.Value) {
                            obj.NORM_L2M1 = resultReader["NORM_L2M1"].ToString();
                        }
                        if ( resultReader["NORM_L2M2"] != DBNull.Value) {
                            obj.NORM_L2M2 = resultReader["NORM_L2M2"].ToString();
                        }
                        if ( resultReader["NORM_L2M3"] != DBNull.Value) {
                            obj.NORM_L2M3 = resultReader["NORM_L2M3"].ToString();
                        }
                        if ( resultReader["NORM_L3M1"] != DBNull.Value) {
                            obj.NORM_L3M1 = resultReader["NORM_L3M1"].ToString();
                        }
                        if ( resultReader["NORM_L3M2"] != DBNull.Value) {
                            obj.NORM_L3M2 = resultReader["NORM_L3M2"].ToString();
                        }
                        if ( resultReader["NORM_L3M3"] != DBNull.Value) {
                            obj.NORM_L3M3 = resultReader["NORM_L3M3"].ToString();
                        }
                        if ( resultReader["NORM_L4M1"] != DBNull.Value) {
                            obj.NORM_L4M1 = resultReader["NORM_L4M1"].ToString();
                        }
                        if ( resultReader["NORM_L4M2"] != DBNull.Value) {
                            obj.NORM_L4M2 = resultReader["NORM_L4M2"].ToString();
                        }
                        if ( resultReader["NORM_L4M3"] != DBNull.Value) {
                            obj.NORM_L4M3 = resultReader["NORM_L4M3"].ToString();
                        }
                        if ( resultReader["NORM_L5M1"] != DBNull.Value) {
                            obj.NORM_L5M1 = resultReader["NORM_L5M1"].ToString();
                        }
                        if ( resultReader["NORM_L5M2"] != DBNull.Value) {
                            obj.NORM_L5M2 = resultReader["NORM_L5M2"].ToString();
                        }
                        if ( resultReader["NORM_L5M3"] != DBNull.Value) {
                            obj.NORM_L5M3 = resultReader["NORM_L5M3"].ToString();
                        }
                        if ( resultReader["RECURVATUM"] != DBNull.Value) {
                            obj.RECURVATUM = resultReader["RECURVATUM"].ToString();
                        }
                        if ( resultReader["REMARQUES"] != DBNull.Value) {
                            obj.REMARQUES = resultReader["REMARQUES"].ToString();
                        }
                        if ( resultReader["SCAPULUM"] != DBNull.Value) {
                            obj.SCAPULUM = resultReader["SCAPULUM"].ToString();
                        }
                        if ( resultReader["UPDATEDBY"] != DBNull.Value) {
                            obj.UpdatedBy = Convert.ToInt32(resultReader["UPDATEDBY"]);
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            obj.UpdatedDate = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }
                        
                        


                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_FilAPlomb>).Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;

            }

            return _result;
        }


        /// <summary>
        /// Loads EX_PEDICURIE into Ex_Pedicurie objects with Order 21 and attaches to each one its
        /// EX_SUBPEDICURIE rows. The record number and N_RDV are required; the audit fields and
        /// remarks are optional.
        /// </summary>
        public Entity.Podosat6Result Ex_Pedicuries()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_Pedicurie>();
            _result.Type = DataType.Pedicurie;
            _result.Order = 21;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand("SELECT * FROM EX_PEDICURIE", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    Entity.Ex_Pedicurie obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_Pedicurie();
                        if ( resultReader["CREATEDBY"] != DBNull.Value) {
                            obj.CREATEDBY = Convert.ToInt32(resultReader["CREATEDBY"]);
                        }
                        if ( resultReader["CREATEDDATE"] != DBNull.Value) {
                            obj.CREATEDDATE = Convert.ToDateTime(resultReader["CREATEDDATE"]);
                        }
                        
                        // Must be set before the sub-record lookup below, which filters on it. A
                        // NULL here throws before that lookup runs.
                        obj.N_EX_PEDICURIE = Convert.ToInt32(resultReader["N_EX_PEDICURIE"]);
                        obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        if ( resultReader["UPDATEDBY"] != DBNull.Value) {
                            obj.UPDATEDBY = Convert.ToInt32(resultReader["UPDATEDBY"]);
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            obj.UpdatedDate = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }
                        if ( resultReader["REMARQUES"] != DBNull.Value) {
                            obj.REMARQUES = resultReader["REMARQUES"].ToString();
                        }
                        // The sub-records are loaded for each parent row through a separate
                        // connection and query. A failure there ends the parent read and is
                        // reported through Exception.
                        obj.SUBPEDICURIES = ListSubPedicuries(obj.N_EX_PEDICURIE);
                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_Pedicurie>).Add(obj);
                    }


                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;
            }

            return _result;
        }

        /// <summary>
        /// Returns the sub-points of one pedicure record. The list is empty when there are none.
        /// A failing query or a row that fails to convert throws to the caller.
        /// </summary>
        private List<Entity.Ex_SubPedicurie> ListSubPedicuries(int N_EX_PEDICURIE) {
            // A new list is created on each call, so each parent gets its own list. A parent with
            // no matching rows gets an empty list, not null.
            List<Entity.Ex_SubPedicurie> _result = new List<Ex_SubPedicurie>();

            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    // Filters on the parent's number. With no ORDER BY, the order of the
                    // sub-records is whatever the database returns.
                    FbCommand cmd = new FbCommand("SELECT * FROM EX_SUBPEDICURIE WHERE N_EX_PEDICURIE = @N_EX_PEDICURIE ", connectionOne);
                    // The number is bound as a parameter, and parameters are read at execution, so
                    // adding it before Open makes no difference.
                    cmd.Parameters.AddWithValue("@N_EX_PEDICURIE", N_EX_PEDICURIE);
                    connectionOne.Open();
                    FbDataReader dataReader = cmd.ExecuteReader();
                    // All five columns are read without NULL checks. IMAGENAME and UID become
                    // empty strings on NULL, while XVALUE, YVALUE and N_EX_PEDICURIE throw.
                    while (dataReader.Read())
                    {
                        Ex_SubPedicurie obj = new Ex_SubPedicurie();

                        obj.IMAGENAME = dataReader["IMAGENAME"].ToString();
                        obj.N_EX_PEDICURIE = Convert.ToInt32(dataReader["N_EX_PEDICURIE"]);
                        obj.XVALUE = Convert.ToInt32(dataReader["XVALUE"]);
                        obj.YVALUE = Convert.ToInt32(dataReader["YVALUE"]);
                        obj.UID = Convert.ToString(dataReader["UID"]);
                        _result.Add(obj);


                    }
                }
            }
            catch (Exception ex )
            {
                // A failure is passed on to the caller, which reports it through Exception.
                throw;
            }

            return _result;
        }

        /// <summary>
        /// Loads EX_APPAREILLAGE into Ex_Appareillage objects with Order 22. N_EX_APPAREILLAGE and
        /// N_RDV are required. The audit fields, the forty-nine columns IMG_1 to IMG_49 and the
        /// three remark columns are each copied only when non-NULL.
        /// </summary>
        public Entity.Podosat6Result Ex_Appareillages()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_Appareillage>();
            _result.Type = DataType.Appareillage;
            _result.Order = 22;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand("SELECT * FROM EX_APPAREILLAGE", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    Entity.Ex_Appareillage obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_Appareillage();
                        obj.N_EX_APPAREILLAGE = Convert.ToInt32(resultReader["N_EX_APPAREILLAGE"]);
                        obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        if (resultReader["CREATEDBY"] != DBNull.Value) {
                            obj.CREATEDBY = Convert.ToInt32(resultReader["CREATEDBY"]);
                        }
                        if ( resultReader["CREATEDDATE"] != DBNull.Value) {
                            obj.CREATEDDATE = Convert.ToDateTime(resultReader["CREATEDDATE"]);
                        }
                        if ( resultReader["UPDATEDBY"] != DBNull.Value) {
                            obj.UPDATEDBY = Convert.ToInt32(resultReader["UPDATEDBY"]);
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            obj.UPDATEDDATE = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }
                        // Each IMG_n column is copied in its string form to the IMG_n property of
                        // the same number; no image content is loaded or checked here.
                        if ( resultReader["IMG_1"] != DBNull.Value) {
                            obj.IMG_1 = resultReader["IMG_1"].ToString();
                        }
                        if ( resultReader["IMG_2"] != DBNull.Value) {
                            obj.IMG_2 = resultReader["IMG_2"].ToString();
                        }
                         
                        if ( resultReader["IMG_3"] != DBNull.Value) {
                            obj.IMG_3 = resultReader["IMG_3"].ToString();
                        }
                        if ( resultReader["IMG_4"] != DBNull.Value) {
                            obj.IMG_4 = resultReader["IMG_4"].ToString();
                        }
                        if ( resultReader["IMG_5"] != DBNull.Value) {
                            obj.IMG_5 = resultReader["IMG_5"].ToString();
                        }
                        if ( resultReader["IMG_6"] != DBNull.Value) {
                            obj.IMG_6 = resultReader["IMG_6"].ToString();
                        }
                        if ( resultReader["IMG_7"] != DBNull.Value) {
                            obj.IMG_7 = resultReader["IMG_7"].ToString();
                        }
                        if ( resultReader["IMG_8"] != DBNull.Value) {
                            obj.IMG_8 = resultReader["IMG_8"].ToString();
                        }
                        if ( resultReader["IMG_9"] != DBNull.Value) {
                            obj.IMG_9 = resultReader["IMG_9"].ToString();
                        }
                        if ( resultReader["IMG_10"] != DBNull.Value) {
                            obj.IMG_10 = resultReader["IMG_10"].ToString();
                        }
                        if ( resultReader["IMG_11"] != DBNull.Value) {
                            obj.IMG_11 = resultReader["IMG_11"].ToString();
                        }
                        if ( resultReader["IMG_12"] != DBNull.Value) {
                            obj.IMG_12 = resultReader["IMG_12"].ToString();
                        }
                        if ( resultReader["IMG_13"] != DBNull.Value) {
                            obj.IMG_13 = resultReader["IMG_13"].ToString();
                        }
                        if ( resultReader["IMG_14"] != DBNull.Value) {
                            obj.IMG_14 = resultReader["IMG_14"].ToString();
                        }
                        if ( resultReader["IMG_15"] != DBNull.Value) {
                            obj.IMG_15 = resultReader["IMG_15"].ToString();
                        }
                        if ( resultReader["IMG_16"] != DBNull.Value) {
                            obj.IMG_16 = resultReader["IMG_16"].ToString();
                        }
                        if ( resultReader["IMG_17"] != DBNull.Value) {
                            obj.IMG_17 = resultReader["IMG_17"].ToString();
                        }
                        if ( resultReader["IMG_18"] != DBNull.Value) {
                            obj.IMG_18 = resultReader["IMG_18"].ToString();
                        }
                        if ( resultReader["IMG_19"] != DBNull.Value) {
                            obj.IMG_19 = resultReader["IMG_19"].ToString();
                        }
                        if ( resultReader["IMG_20"] != DBNull.Value) {
                            obj.IMG_20 = resultReader["IMG_20"].ToString();
                        }
                        if ( resultReader["IMG_21"] != DBNull.Value) {
                            obj.IMG_21 = resultReader["IMG_21"].ToString();
                        }
                        if ( resultReader["IMG_22"] != DBNull.Value) {
                            obj.IMG_22 = resultReader["IMG_22"].ToString();
                        }
                        if ( resultReader["IMG_23"] != DBNull.Value) {
                            obj.IMG_23 = resultReader["IMG_23"].ToString();
                        }
                        if ( resultReader["IMG_24"] != DBNull.Value) {
                            obj.IMG_24 = resultReader["IMG_24"].ToString();
                        }
                        if ( resultReader["IMG_25"] != DBNull.Value) {
                            obj.IMG_25 = resultReader["IMG_25"].ToString();
                        }
                        if ( resultReader["IMG_26"] != DBNull.Value) {
                            obj.IMG_26 = resultReader["IMG_26"].ToString();
                        }
                        if ( resultReader["IMG_27"] != DBNull.Value) {
                            obj.IMG_27 = resultReader["IMG_27"].ToString();
                        }
                        if ( resultReader["IMG_28"] != DBNull.Value) {
                            obj.IMG_28 = resultReader["IMG_28"].ToString();
                        }
                        if ( resultReader["IMG_29"] != DBNull.Value) {
                            obj.IMG_29 = resultReader["IMG_29"].ToString();
                        }
                        if ( resultReader["IMG_30"] != DBNull.Value) {
                            obj.IMG_30 = resultReader["IMG_30"].ToString();
                        }
                        if ( resultReader["IMG_31"] != DBNull.Value) {
                            obj.IMG_31 = resultReader["IMG_31"].ToString();
                        }
                        if ( resultReader["IMG_32"] != DBNull.Value) {
                            obj.IMG_32 = resultReader["IMG_32"].ToString();
                        }
                        if ( resultReader["IMG_33"] != DBNull.Value) {
                            obj.IMG_33 = resultReader["IMG_33"].ToString();
                        }
                        if ( resultReader["IMG_34"] != DBNull.Value) {
                            obj.IMG_34 = resultReader["IMG_34"].ToString();
                        }
                        if ( resultReader["IMG_35"] != DBNull.Value) {
                            obj.IMG_35 = resultReader["IMG_35"].ToString();
                        }
                        if ( resultReader["IMG_36"] != DBNull.Value) {
                            obj.IMG_36 = resultReader["IMG_36"].ToString();
                        }
                        if ( resultReader["IMG_37"] != DBNull.Value) {
                            obj.IMG_37 = resultReader["IMG_37"].ToString();
                        }
                        if ( resultReader["IMG_38"] != DBNull.Value) {
                            obj.IMG_38 = resultReader["IMG_38"].ToString();
                        }
                        if ( resultReader["IMG_39"] != DBNull.Value) {
                            obj.IMG_39 = resultReader["IMG_39"].ToString();
                        }
                        if ( resultReader["IMG_40"] != DBNull.Value) {
                            obj.IMG_40 = resultReader["IMG_40"].ToString();
                        }
                        if ( resultReader["IMG_41"] != DBNull.Value) {
                            obj.IMG_41 = resultReader["IMG_41"].ToString();
                        }
                        if ( resultReader["IMG_42"] != DBNull.Value) {
                            obj.IMG_42 = resultReader["IMG_42"].ToString();
                        }
                        if ( resultReader["IMG_43"] != DBNull.Value) {
                            obj.IMG_43 = resultReader["IMG_43"].ToString();
                        }
                        if ( resultReader["IMG_44"] != DBNull.Value) {
                            obj.IMG_44 = resultReader["IMG_44"].ToString();
                        }
                        if ( resultReader["IMG_45"] != DBNull.Value) {
                            obj.IMG_45 = resultReader["IMG_45"].ToString();
                        }
                        if ( resultReader["IMG_46"] != DBNull.Value) {
                            obj.IMG_46 = resultReader["IMG_46"].ToString();
                        }
                        if ( resultReader["IMG_47"] != DBNull.Value) {
                            obj.IMG_47 = resultReader["IMG_47"].ToString();
                        }
                        if ( resultReader["IMG_48"] != DBNull.Value) {
                            obj.IMG_48 = resultReader["IMG_48"].ToString();
                        }
                        if ( resultReader["IMG_49"] != DBNull.Value) {
                            obj.IMG_49 = resultReader["IMG_49"].ToString();
                        }
                        if ( resultReader["REMARQUES"] != DBNull.Value) {
                            obj.REMARQUES = resultReader["REMARQUES"].ToString();
                        }
                        if ( resultReader["REM_GAUCHE"] != DBNull.Value) {
                            obj.REM_GAUCHE = resultReader["REM_GAUCHE"].ToString();
                        }
                        if ( resultReader["REM_DROIT"] != DBNull.Value) {
                            obj.REM_DROIT = resultReader["REM_DROIT"].ToString();
                        }

                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_Appareillage>).Add(obj);
                    }
                    // Closes the connection after the last row. If the loop throws, this line is
                    // skipped, but the using block still disposes the connection.
                    connectionOne.Close();
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;

            }

            return _result;
        }


        /// <summary>
        /// Loads EX_MARCHE into Ex_Marche objects with Order 23. N_EX_MARCHE and N_RDV are
        /// required; the gait columns, the audit fields and WITHCANNE are copied only when
        /// non-NULL.
        /// </summary>
        public Entity.Podosat6Result Ex_Marches()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_Marche>();
            _result.Type = DataType.Marche;
            _result.Order = 23;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand(" SELECT * FROM EX_MARCHE", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    Entity.Ex_Marche obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_Marche();
                        if ( resultReader["ANTALGIQUE"] != DBNull.Value) {
                            obj.ANTALGIQUE = resultReader["ANTALGIQUE"].ToString();
                        }
                        if ( resultReader["BOITERIE"] != DBNull.Value) {
                            obj.BOITERIE = resultReader["BOITERIE"].ToString();
                        }
                        if ( resultReader["CREATEDBY"] != DBNull.Value) {
                            obj.CREATEDBY = Convert.ToInt32(resultReader["CREATEDBY"]);
                        }
                        if ( resultReader["CREATEDDATE"] != DBNull.Value) {
                            obj.CREATEDDATE = Convert.ToDateTime(resultReader["CREATEDDATE"]);
                        }
                        if ( resultReader["EXTERNE"] != DBNull.Value) {
                            obj.EXTERNE = resultReader["EXTERNE"].ToString();
                        }
                        if ( resultReader["HYPERPRONATION"] != DBNull.Value) {
                            obj.HYPERPRONATION = resultReader["HYPERPRONATION"].ToString();
                        }
                        if ( resultReader["INSTABILITE"] != DBNull.Value) {
                            obj.INSTABILITE = resultReader["INSTABILITE"].ToString();
                        }
                        if ( resultReader["INTERNE"] != DBNull.Value) {
                            obj.INTERNE = resultReader["INTERNE"].ToString();
                        }
                        if ( resultReader["LATERAL"] != DBNull.Value) {
                            obj.LATERAL = resultReader["LATERAL"].ToString();
                        }
                        if ( resultReader["MEDIALE"] != DBNull.Value) {
                            obj.MEDIALE = resultReader["MEDIALE"].ToString();
                        }
                        if ( resultReader["MEDIOPIED"] != DBNull.Value) {
                            obj.MEDIOPIED = resultReader["MEDIOPIED"].ToString();
                        }
                        
                        // These two ids are the only unchecked conversions, so only a NULL or
                        // non-numeric value in one of them ends the read.
                        obj.N_EX_MARCHE = Convert.ToInt32(resultReader["N_EX_MARCHE"]);
                        obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        if ( resultReader["NEUTRE"] != DBNull.Value) {
                            obj.NEUTRE = resultReader["NEUTRE"].ToString();
                        }
                        if ( resultReader["PARALLELE"] != DBNull.Value) {
                            obj.PARALLELE = resultReader["PARALLELE"].ToString();
                        }
                        if ( resultReader["PHYSIOLOGIQUE"] != DBNull.Value) {
                            obj.PHYSIOLOGIQUE = resultReader["PHYSIOLOGIQUE"].ToString();
                        }
                        if ( resultReader["PHYSIOLOGIQUEDIGIT"] != DBNull.Value) {
                            obj.PHYSIOLOGIQUEDIGIT = resultReader["PHYSIOLOGIQUEDIGIT"].ToString();
                        }
                        if ( resultReader["POSTERIEURE"] != DBNull.Value) {
                            obj.POSTERIEURE = resultReader["POSTERIEURE"].ToString();
                        }
                        if ( resultReader["REMARQUES"] != DBNull.Value) {
                            obj.REMARQUES = resultReader["REMARQUES"].ToString();
                        }
                        if ( resultReader["STEPPAGE"] != DBNull.Value) {
                            obj.STEPPAGE = resultReader["STEPPAGE"].ToString();
                        }
                        if ( resultReader["SUPINATION"] != DBNull.Value) {
                            obj.SUPINATION = resultReader["SUPINATION"].ToString();
                        }
                        if ( resultReader["UPDATEDBY"] != DBNull.Value) {
                            obj.UPDATEDBY = Convert.ToInt32(resultReader["UPDATEDBY"]);
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            obj.UPDATEDDATE = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }
                        if ( resultReader["WITHCANNE"] != DBNull.Value) {
                            obj.WITHCANNE = resultReader["WITHCANNE"].ToString();
                        }
                       


                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_Marche>).Add(obj);
                    }
                    connectionOne.Close();
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;

            }

            return _result;
        }


        /// <summary>
        /// Loads EX_PODOSCOPIQUE into Ex_Podoscopique objects with Order 24. N_EX_PODOSCOPIQUE and
        /// N_RDV are required; the I, N, heel, RDA, IPOSTURE and remark columns are copied as
        /// strings when non-NULL.
        /// </summary>
        public Entity.Podosat6Result Ex_Podoscopiques()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_Podoscopique>();
            _result.Type = DataType.Podoscopique;
            _result.Order = 24;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand("SELECT * FROM EX_PODOSCOPIQUE", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    Entity.Ex_Podoscopique obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_Podoscopique();
                        if ( resultReader["ADAPTATIF"] != DBNull.Value) {
                            obj.ADAPTATIF = resultReader["ADAPTATIF"].ToString();
                        }
                        if ( resultReader["CAUSATIF"] != DBNull.Value) {
                            obj.CAUSATIF = resultReader["CAUSATIF"].ToString();
                        }
                        if ( resultReader["CREATEDBY"] != DBNull.Value) {
                            obj.CREATEDBY = Convert.ToInt32(resultReader["CREATEDBY"]);
                        }
                        if ( resultReader["CREATEDDATE"] != DBNull.Value) {
                            obj.CREATEDDATE = Convert.ToDateTime(resultReader["CREATEDDATE"]);
                        }
                        if ( resultReader["HALLUX"] != DBNull.Value) {
                            obj.HALLUX = resultReader["HALLUX"].ToString();
                        }
                        if ( resultReader["I13"] != DBNull.Value) {
                            obj.I13 = resultReader["I13"].ToString();
                        }
                        if ( resultReader["I14"] != DBNull.Value) {
                            obj.I14 = resultReader["I14"].ToString();
                        }
                        if ( resultReader["I23"] != DBNull.Value) {
                            obj.I23 = resultReader["I23"].ToString();
                        }
                        if ( resultReader["I33"] != DBNull.Value) {
                            obj.I33 = resultReader["I33"].ToString();
                        }
                        if ( resultReader["MIXTE"] != DBNull.Value) {
                            obj.MIXTE = resultReader["MIXTE"].ToString();
                        }
                        
                        // A NULL in either id throws partway through the row, so the partly filled
                        // object is not added and the read ends there.
                        obj.N_EX_PODOSCOPIQUE = Convert.ToInt32(resultReader["N_EX_PODOSCOPIQUE"]);
                        obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        if ( resultReader["N1"] != DBNull.Value) {
                            obj.N1 = resultReader["N1"].ToString();
                        }
                        if ( resultReader["N2"] != DBNull.Value) {
                            obj.N2 = resultReader["N2"].ToString();
                        }
                        if ( resultReader["N3"] != DBNull.Value) {
                            obj.N3 = resultReader["N3"].ToString();
                        }
                        if ( resultReader["N4"] != DBNull.Value) {
                            obj.N4 = resultReader["N4"].ToString();
                        }
                        if ( resultReader["N5"] != DBNull.Value) {
                            obj.N5 = resultReader["N5"].ToString();
                        }
                        if ( resultReader["N1"] != DBNull.Value) {
                            obj.N1 = resultReader["N1"].ToString();
                        }
                        if ( resultReader["TALONANTERIEUR"] != DBNull.Value) {
                            obj.TALONANTERIEUR = resultReader["TALONANTERIEUR"].ToString();
                        }
                        if ( resultReader["TALONPOSTERIEUR"] != DBNull.Value) {
                            obj.TALONPOSTERIEUR = resultReader["TALONPOSTERIEUR"].ToString();
                        }
                         
                        if ( resultReader["UPDATEDBY"] != DBNull.Value) {
                            obj.UPDATEDBY = Convert.ToInt32(resultReader["UPDATEDBY"]);
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            obj.UPDATEDDATE = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }
                        if ( resultReader["REMARQUES"] != DBNull.Value) {
                            obj.REMARQUES = resultReader["REMARQUES"].ToString();
                        }
                        if ( resultReader["RDA"] != DBNull.Value) {
                            obj.RDA = resultReader["RDA"].ToString();
                        }
                        if ( resultReader["IPOSTURE"] != DBNull.Value) {
                            obj.IPOSTURE = resultReader["IPOSTURE"].ToString();
                        }

                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_Podoscopique>).Add(obj);
                    }
                    connectionOne.Close();
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;

            }

            return _result;
        }

        /// <summary>
        /// Loads EX_FACE_DOS into Ex_Face_Dos objects with Order 25; this is the largest
        /// examination mapping. N_EX_FACE and N_RDV are required. Every other column, including the
        /// separate REMARQUES_FACE and REMARQUES_DOS fields, is copied only when non-NULL.
        /// </summary>
        public Entity.Podosat6Result Ex_Face_Dos()
        {
            Entity.Podosat6Result _result = new Entity.Podosat6Result();
            _result.List = new List<Entity.Ex_Face_Dos>();
            _result.Type = DataType.FaceDos;
            _result.Order = 25;
            try
            {
                using (FbConnection connectionOne = new FbConnection(connectionString))
                {
                    FbCommand cmd = new FbCommand("SELECT * FROM EX_FACE_DOS", connectionOne);
                    connectionOne.Open();
                    FbDataReader resultReader = cmd.ExecuteReader();
                    Entity.Ex_Face_Dos obj = null;
                    while (resultReader.Read())
                    {
                        obj = new Ex_Face_Dos();
                        // The order of assignments has no effect on the result, because each
                        // column is read independently by name.
                        if ( resultReader["IETYPE"] != DBNull.Value)
                        {
                            obj.IETYPE = resultReader["IETYPE"].ToString();
                        }
                        if ( resultReader["BASSINTRANSLATION"] != DBNull.Value) {
                            obj.BASSINTRANSLATION = resultReader["BASSINTRANSLATION"].ToString();
                        }
                        if ( resultReader["CREATEDBY"] != DBNull.Value) {
                            obj.CREATEDBY = Convert.ToInt32(resultReader["CREATEDBY"]);
                        }
                        if ( resultReader["UPDATEDBY"] != DBNull.Value) {
                            obj.UPDATEDBY = Convert.ToInt32(resultReader["UPDATEDBY"]);
                        }
                        if ( resultReader["EPINEILIAQ"] != DBNull.Value) {
                            obj.EPINEILIAQ = resultReader["EPINEILIAQ"].ToString();
                        }
                        if ( resultReader["EXTENSOR"] != DBNull.Value) {
                            obj.EXTENSOR = resultReader["EXTENSOR"].ToString();
                        }
                        if ( resultReader["GENUVALGUM"] != DBNull.Value) {
                            obj.GENUVALGUM = resultReader["GENUVALGUM"].ToString();
                        }
                        if ( resultReader["GENUVARRUM"] != DBNull.Value) {
                            obj.GENUVARRUM = resultReader["GENUVARRUM"].ToString();
                        }
                        if ( resultReader["GMCADDUCTORS"] != DBNull.Value) {
                            obj.GMCADDUCTORS = resultReader["GMCADDUCTORS"].ToString();
                        }
                        if ( resultReader["GRACILE"] != DBNull.Value) {
                            obj.GRACILE = resultReader["GRACILE"].ToString();
                        }
                        if ( resultReader["HEADHEIGHT"] != DBNull.Value) {
                            obj.HEADHEIGHT = resultReader["HEADHEIGHT"].ToString();
                        }
                        if ( resultReader["HEADINCLINE"] != DBNull.Value) {
                            obj.HEADINCLINE = resultReader["HEADINCLINE"].ToString();
                        }
                        if ( resultReader["ILIOPSOA"] != DBNull.Value) {
                            obj.ILIOPSOA = resultReader["ILIOPSOA"].ToString();
                        }
                        if ( resultReader["INEQUALITY"] != DBNull.Value) {
                            obj.INEQUALITY = resultReader["INEQUALITY"].ToString();
                        }
                        if ( resultReader["LIGAMENT"] != DBNull.Value) {
                            obj.LIGAMENT = resultReader["LIGAMENT"].ToString();
                        }
                        
                        // A NULL here throws before the remaining columns of the row are read, so
                        // the half-built object is never added.
                        obj.N_EX_FACE = Convert.ToInt32(resultReader["N_EX_FACE"]);
                        obj.N_RDV = Convert.ToInt32(resultReader["N_RDV"]);
                        if ( resultReader["PATTE"] != DBNull.Value) {
                            obj.PATTE = resultReader["PATTE"].ToString();
                        }
                        if ( resultReader["QUADRICEPS"] != DBNull.Value) {
                            obj.QUADRICEPS = resultReader["QUADRICEPS"].ToString();
                        }
                        if ( resultReader["SCALENE"] != DBNull.Value) {
                            obj.SCALENE = resultReader["SCALENE"].ToString();
                        }
                        if ( resultReader["SCOLATTITUDE"] != DBNull.Value) {
                            obj.SCOLATTITUDE = resultReader["SCOLATTITUDE"].ToString();
                        }
                        if ( resultReader["SHOULDERTRANSLATION"] != DBNull.Value) {
                            obj.SHOULDERTRANSLATION = resultReader["SHOULDERTRANSLATION"].ToString();
                        }
                        if ( resultReader["SARTORIUS"] != DBNull.Value) {
                            obj.SARTORIUS = resultReader["SARTORIUS"].ToString();
                        }
                        if ( resultReader["STERNO"] != DBNull.Value) {
                            obj.STERNO = resultReader["STERNO"].ToString();
                        }
                        if ( resultReader["TENDON"] != DBNull.Value) {
                            obj.TENDON = resultReader["TENDON"].ToString();
                        }
                        if ( resultReader["TENSER"] != DBNull.Value) {
                            obj.TENSER = resultReader["TENSER"].ToString();
                        }
                        if ( resultReader["TIBIAL"] != DBNull.Value) {
                            obj.TIBIAL = resultReader["TIBIAL"].ToString();
                        }
                        if ( resultReader["VALGUS"] != DBNull.Value) {
                            obj.VALGUS = resultReader["VALGUS"].ToString();
                        }
                        if ( resultReader["VARUS"] != DBNull.Value) {
                            obj.VARUS = resultReader["VARUS"].ToString();
                        }
                        if ( resultReader["SPLENIUS"] != DBNull.Value) {
                            obj.SPLENIUS = resultReader["SPLENIUS"].ToString();
                        }
                        if ( resultReader["TRAPEZ"] != DBNull.Value) {
                            obj.TRAPEZ = resultReader["TRAPEZ"].ToString();
                        }
                        if ( resultReader["ANGULAIRE"] != DBNull.Value) {
                            obj.ANGULAIRE = resultReader["ANGULAIRE"].ToString();
                        }
                        if ( resultReader["RHOMBOIDE"] != DBNull.Value) {
                            obj.RHOMBOIDE = resultReader["RHOMBOIDE"].ToString();
                        }
                        if ( resultReader["DENTELE"] != DBNull.Value) {
                            obj.DENTELE = resultReader["DENTELE"].ToString();
                        }
                        if ( resultReader["DORSAL"] != DBNull.Value) {
                            obj.DORSAL = resultReader["DORSAL"].ToString();
                        }
                        if ( resultReader["GOUTTIER"] != DBNull.Value) {
                            obj.GOUTTIER = resultReader["GOUTTIER"].ToString();
                        }
                        if ( resultReader["LOMBE"] != DBNull.Value) {
                            obj.LOMBE = resultReader["LOMBE"].ToString();
                        }
                        if ( resultReader["GLUTEAL"] != DBNull.Value) {
                            obj.GLUTEAL = resultReader["GLUTEAL"].ToString();
                        }
                        if ( resultReader["PIRIFORME"] != DBNull.Value) {
                            obj.PIRIFORME = resultReader["PIRIFORME"].ToString();
                        }
                        if ( resultReader["SEMITENDIEUX"] != DBNull.Value) {
                            obj.SEMITENDIEUX = resultReader["SEMITENDIEUX"].ToString();
                        }
                        if ( resultReader["BICEPSFEMORAL"] != DBNull.Value) {
                            obj.BICEPSFEMORAL = resultReader["BICEPSFEMORAL"].ToString();
                        }
                        if ( resultReader["TENSEURFL"] != DBNull.Value) {
                            obj.TENSEURFL = resultReader["TENSEURFL"].ToString();
                        }
                        if ( resultReader["POPLITE"] != DBNull.Value) {
                            obj.POPLITE = resultReader["POPLITE"].ToString();
                        }
                        if ( resultReader["GASTROCLATERAL"] != DBNull.Value) {
                            obj.GASTROCLATERAL = resultReader["GASTROCLATERAL"].ToString();
                        }
                        if ( resultReader["GASTROCMEDIAL"] != DBNull.Value) {
                            obj.GASTROCMEDIAL = resultReader["GASTROCMEDIAL"].ToString();
                        }
                        if ( resultReader["TENDONCALCENEEN"] != DBNull.Value) {
                            obj.TENDONCALCENEEN = resultReader["TENDONCALCENEEN"].ToString();
                        }
                        if ( resultReader["TIBIALPOSTERIEUR"] != DBNull.Value) {
                            obj.TIBIALPOSTERIEUR = resultReader["TIBIALPOSTERIEUR"].ToString();
                        }
                        if ( resultReader["LONGFLECHISSEUR"] != DBNull.Value) {
                            obj.LONGFLECHISSEUR = resultReader["LONGFLECHISSEUR"].ToString();
                        }
                        if ( resultReader["APONEVROSE"] != DBNull.Value) {
                            obj.APONEVROSE = resultReader["APONEVROSE"].ToString();
                        }
                        if ( resultReader["FIBULAIRE"] != DBNull.Value) {
                            obj.FIBULAIRE = resultReader["FIBULAIRE"].ToString();
                        }
                        if ( resultReader["ABDUCTEURHALLUX"] != DBNull.Value) {
                            obj.ABDUCTEURHALLUX = resultReader["ABDUCTEURHALLUX"].ToString();
                        }
                        if ( resultReader["ABDUCTORV"] != DBNull.Value) {
                            obj.ABDUCTORV = resultReader["ABDUCTORV"].ToString();
                        }
                        if ( resultReader["FLECHISSEURORTEIL"] != DBNull.Value) {
                            obj.FLECHISSEURORTEIL = resultReader["FLECHISSEURORTEIL"].ToString();
                        }
                        if ( resultReader["REMARQUES_FACE"] != DBNull.Value) {
                            obj.REMARQUES_FACE = resultReader["REMARQUES_FACE"].ToString();
                        }
                        if ( resultReader["REMARQUES_DOS"] != DBNull.Value) {
                            obj.REMARQUES_DOS = resultReader["REMARQUES_DOS"].ToString();
                        }
                        if ( resultReader["UPDATEDDATE"] != DBNull.Value) {
                            obj.UPDATEDDATE = Convert.ToDateTime(resultReader["UPDATEDDATE"]);
                        }



                        _result.ItemCount++;

                        (_result.List as List<Entity.Ex_Face_Dos>).Add(obj);
                    }
                    connectionOne.Close();
                }
            }
            catch (Exception ex)
            {
                _result.Exception = ex;

            }

            // Returns the same object built at the start of the method, whether or not an
            // exception was recorded; callers must check Exception to tell a full result from a
            // partial one.
            return _result;
        }




        
    }
}
