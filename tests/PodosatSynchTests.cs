/*
 * Tests the readers that take rows from a previous-version Firebird database through DataContext,
 * and the MD5 helper applied to old passwords. A lazily built database holds a few tables whose
 * rows are chosen for edge cases: a NULL price, duplicate caption keys, an appointment whose start
 * equals its end, practitioners with no usable culture, a bank with no number and a pedicure point
 * with no X. Each test opens its own DataContext on that database. Each reader returns a
 * Podosat6Result holding the type, the order, the list, the item count and any exception. The
 * tests for failing reads expect the error in Exception rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FirebirdSql.Data.FirebirdClient;
using P7DataCenter;
using PodosatControls;
using MD5Helper = PodosatSynch.MD5Helper;
using PodosatSynch.Podosat6DataProvider;
using Xunit;
using P6 = Podosat6DataProvider.Entity;

namespace Tests
{
    public class PodosatSynchTests
    {
        /// <summary>
        /// A small database of the previous version on the Firebird server that .ci/run starts, made anew
        /// once a run. SYSDBA's password: PODOSAT_FB_PASSWORD, else Debian's SYSDBA.password file.
        /// </summary>
        private static readonly Lazy<string> OldDatabase = new Lazy<string>(() =>
        {
            // The environment variable wins. Otherwise the regex takes the text after
            // ISC_PASSWORD=, skipping an opening quote and stopping at a quote or whitespace. With
            // no match, group 1 is empty.
            string password = Environment.GetEnvironmentVariable("PODOSAT_FB_PASSWORD")
                ?? Regex.Match(File.ReadAllText("/etc/firebird/3.0/SYSDBA.password"), "ISC_PASSWORD=\"?([^\"\\s]*)").Groups[1].Value;
            // The catalog comes last in the connection string, which lets the missing-database
            // test swap it with an end-anchored regex. ISO8859_1 is the connection charset for the
            // accented text in the rows.
            string cs = "data source=127.0.0.1;user id=sysdba;password=" + password + ";charset=ISO8859_1;initial catalog=" + Path.Combine(Path.GetTempPath(), "podosat7_synch.fdb");
            // Page size 4096, forced writes off, and overwrite on, so a file left in the temp
            // directory by an earlier run is replaced.
            FbConnection.CreateDatabase(cs, 4096, false, true);
            using (FbConnection cn = new FbConnection(cs))
            {
                cn.Open();
                // Every table is created before any insert runs.
                foreach (string sql in new[]
                {
                    "CREATE TABLE ACTE (CODE_ACTE VARCHAR(10), LIB_ACTE VARCHAR(50), TTC_ACTE NUMERIC(9,2))",
                    "CREATE TABLE BANQUE (NUM_BANQUE INTEGER, LIB_BANQUE VARCHAR(50))",
                    "CREATE TABLE CUSTOM_CAPTIONS (CAPT_CODE VARCHAR(20), CAPT_FAMILY VARCHAR(20), CAPT_FR VARCHAR(50), CAPT_EN VARCHAR(50), CAPT_CS VARCHAR(50), CAPT_ES VARCHAR(50))",
                    "CREATE TABLE RDV (N_RDV INTEGER, N_CLIENT INTEGER, NUM_PRATICIEN INTEGER, DATE_RDV DATE, STARTTIME TIMESTAMP, ENDTIME TIMESTAMP, HEURE_RDV TIME, NOTES VARCHAR(100), RESUMER VARCHAR(50), STATUT VARCHAR(10), SUBJECT VARCHAR(100))",
                    "CREATE TABLE PRATICIEN (NUM_PRATICIEN INTEGER, NOM VARCHAR(50), ADRESSE1 VARCHAR(50), ADRESSE2 VARCHAR(50), CIVILITE VARCHAR(10), CODE_P VARCHAR(10), COULEUR INTEGER, EMAIL VARCHAR(50), FAX VARCHAR(20), LOGIN VARCHAR(20), LOGO VARCHAR(50), MEMO VARCHAR(50), NAGREMNT VARCHAR(20), NUM_SPECIALITE INTEGER, NUM_VILLE INTEGER, PASSWORD VARCHAR(20), TYPE VARCHAR(10), VILLE VARCHAR(50))",
                    "CREATE TABLE CULTURE_UTILISATEUR (USER_ID INTEGER, USER_CULTURE VARCHAR(10))",
                    "CREATE TABLE EX_PEDICURIE (N_EX_PEDICURIE INTEGER, N_RDV INTEGER, CREATEDBY INTEGER, CREATEDDATE TIMESTAMP, UPDATEDBY INTEGER, UPDATEDDATE TIMESTAMP, REMARQUES VARCHAR(100))",
                    "CREATE TABLE EX_SUBPEDICURIE (N_EX_PEDICURIE INTEGER, XVALUE INTEGER, YVALUE INTEGER, UID VARCHAR(40), IMAGENAME VARCHAR(50))",
                })
                {
                    using (FbCommand cmd = new FbCommand(sql, cn)) cmd.ExecuteNonQuery();
                }
                // BIL has no price. The second bank has no number. Two caption rows share the code
                // OK and the family BTN. Appointment 11 starts and ends at the same time.
                // Practitioner 2 has no culture row, and practitioner 3's culture is a single
                // letter. The second pedicure point has no X.
                foreach (string sql in new[]
                {
                    "INSERT INTO ACTE VALUES ('PED', 'Soin de pédicurie', 28.50)",
                    "INSERT INTO ACTE VALUES ('BIL', 'Bilan', NULL)",
                    "INSERT INTO BANQUE VALUES (1, 'Banque A')",
                    "INSERT INTO BANQUE VALUES (NULL, 'Banque B')",
                    "INSERT INTO BANQUE VALUES (3, 'Banque C')",
                    "INSERT INTO CUSTOM_CAPTIONS VALUES ('OK', 'BTN', 'D''accord', 'OK', 'OK', 'Vale')",
                    "INSERT INTO CUSTOM_CAPTIONS VALUES ('OK', 'BTN', 'Deuxième', 'Second', NULL, NULL)",
                    "INSERT INTO CUSTOM_CAPTIONS VALUES ('OK', 'MSG', 'Bien', 'Fine', NULL, 'Bien')",
                    "INSERT INTO RDV VALUES (10, 5, 2, '2020-03-02', '2020-03-02 09:00:00', '2020-03-02 09:45:00', '09:00:00', NULL, 'Bilan', 'V', 'Contrôle')",
                    "INSERT INTO RDV VALUES (11, 5, 2, '2020-03-03', '2020-03-03 10:00:00', '2020-03-03 10:00:00', '10:00:00', 'note', NULL, 'A', 'Soin')",
                    "INSERT INTO PRATICIEN (NUM_PRATICIEN, NOM, COULEUR, PASSWORD) VALUES (1, 'Durand', 255, 'secret')",
                    "INSERT INTO PRATICIEN (NUM_PRATICIEN, NOM) VALUES (2, 'Petit')",
                    "INSERT INTO PRATICIEN (NUM_PRATICIEN, NOM) VALUES (3, 'Roux')",
                    "INSERT INTO CULTURE_UTILISATEUR VALUES (1, 'EN-GB')",
                    "INSERT INTO CULTURE_UTILISATEUR VALUES (3, 'D')",
                    "INSERT INTO EX_PEDICURIE (N_EX_PEDICURIE, N_RDV) VALUES (1, 10)",
                    "INSERT INTO EX_SUBPEDICURIE VALUES (1, 120, 45, 'a', 'pied.png')",
                    "INSERT INTO EX_SUBPEDICURIE VALUES (1, NULL, 60, 'b', 'pied.png')",
                })
                {
                    using (FbCommand cmd = new FbCommand(sql, cn)) cmd.ExecuteNonQuery();
                }
            }
            // Lazy runs this body once, so every test in the process shares one freshly built
            // database and its connection string.
            return cs;
        });

        private static DataContext OldData() => new DataContext(OldDatabase.Value);

        [Fact]
        public void ReadersGiveTheRowsWithTheirTypeOrderAndCount()
        {
            P6.Podosat6Result result = OldData().Actes();

            Assert.Null(result.Exception);
            Assert.Equal(DataContext.DataType.Acte, result.Type);
            // Actes is expected to report order 0 and the Acte type along with its rows.
            Assert.Equal(0, result.Order);
            List<P6.P6Acte> actes = Assert.IsType<List<P6.P6Acte>>(result.List);
            Assert.Equal(2, result.ItemCount);
            Assert.Equal("PED", actes[0].CODE_ACTE);
            Assert.Equal("Soin de pédicurie", actes[0].LIB_ACTE);
            Assert.Equal(28.50m, actes[0].TTC_ACTE);
            // A NULL price leaves the act without a price.
            Assert.Null(actes[1].TTC_ACTE);
        }

        [Fact]
        public void CustomCaptionsKeepTheFirstRowOfEachCodeAndFamily()
        {
            P6.Podosat6Result result = OldData().CustomCaptions();

            Assert.Null(result.Exception);
            List<P6.P6CustomCaption> captions = (List<P6.P6CustomCaption>)result.List;
            // Three rows come back as two captions, because the second OK/BTN row is dropped.
            Assert.Equal(2, result.ItemCount);
            Assert.Equal(new[] { "BTN", "MSG" }, captions.Select(ro => ro.CAPT_FAMILY));
            // The doubled quote in the SQL literal reads back as a single apostrophe. The first
            // BTN row is kept, not the later one.
            Assert.Equal("D'accord", captions[0].CAPT_FR);
            // CAPt_ES is read from the column CAPT_ES; a NULL reads as empty text.
            Assert.Equal("Vale", captions[0].CAPT_ES);
            // The MSG row's CAPT_CS was NULL.
            Assert.Equal("", captions[1].CAPT_CS);
        }

        [Fact]
        public void AppointmentsLastFromStartToEndElseThirtyMinutes()
        {
            P6.Podosat6Result result = OldData().RDVs();

            Assert.Null(result.Exception);
            List<P6.RDV> rdvs = (List<P6.RDV>)result.List;
            // 09:00 to 09:45 gives 45 minutes. The second appointment starts and ends at the same
            // time, so it gets 30.
            Assert.Equal(new[] { 45, 30 }, rdvs.Select(ro => ro.DURATION));
            // The TIME column is read as a TimeSpan.
            Assert.Equal(new TimeSpan(9, 0, 0), rdvs[0].HEURE_RDV);
            Assert.Equal(new DateTime(2020, 3, 2, 9, 0, 0), rdvs[0].STARTTIME);
            Assert.Equal("Bilan", rdvs[0].RESUMER);
            // Unlike caption text, a NULL summary stays null.
            Assert.Null(rdvs[1].RESUMER);
            Assert.Equal(5, rdvs[1].N_CLIENT);
        }

        [Fact]
        public void PractitionersGetTheirCultureInTwoLettersElseFr()
        {
            P6.Podosat6Result result = OldData().Praticiens();

            Assert.Null(result.Exception);
            List<P6.Praticien> pracs = (List<P6.Praticien>)result.List;
            // "EN-GB" gives "en"; no row, or a value too short to cut, gives "fr".
            Assert.Equal(new[] { "en", "fr", "fr" }, pracs.Select(ro => ro.CULTURE));
            Assert.Equal(255, pracs[0].COULEUR);
            Assert.Equal("secret", pracs[0].PASSWORD);
            // Petit's row was inserted without a password.
            Assert.Null(pracs[1].PASSWORD);
        }

        [Fact]
        public void AFailingRowEndsTheReadKeepingTheRowsBeforeIt()
        {
            // The second bank has no number.
            P6.Podosat6Result result = OldData().Banks();

            Assert.NotNull(result.Exception);
            List<P6.P6Bank> banks = (List<P6.P6Bank>)result.List;
            // The read stops at the second bank, so the third is never reached. ItemCount counts
            // only the rows kept.
            Assert.Equal(new[] { "Banque A" }, banks.Select(ro => ro.LIB_BANQUE));
            Assert.Equal(1, result.ItemCount);
        }

        [Fact]
        public void APedicurePointThatFailsToConvertEndsTheReadWithTheError()
        {
            // The second point of the one pedicure exam has no X: the exam isn't imported without it.
            P6.Podosat6Result result = OldData().Ex_Pedicuries();

            Assert.NotNull(result.Exception);
            // Both points belong to exam 1, so the failure on point "b" leaves the exam list
            // empty.
            Assert.Empty((List<P6.Ex_Pedicurie>)result.List);
        }

        [Fact]
        public void AMissingDatabaseGivesAnEmptyResultWithTheError()
        {
            // Points the catalog at a file that is never created, keeping the server, user and
            // password.
            string missing = Regex.Replace(OldDatabase.Value, "initial catalog=.*$", "initial catalog=" + Path.Combine(Path.GetTempPath(), "podosat7_synch_missing.fdb"));

            P6.Podosat6Result result = new DataContext(missing).Patients();

            // The Firebird error is passed on in Exception, as an FbException or a type derived
            // from it.
            Assert.IsAssignableFrom<FbException>(result.Exception);
            Assert.Empty((List<P6.Patients>)result.List);
            Assert.Equal(0, result.ItemCount);
            // Even a failed read still reports its type.
            Assert.Equal(DataContext.DataType.Patient, result.Type);
        }

        [Fact]
        public void OldPasswordsBecomeUpperCaseMD5()
        {
            // The hash is 32 upper-case hex digits. The empty string still yields a full hash, not
            // empty text.
            Assert.Equal("5EF50BDFAEBA5BE9DABDC9804099A663", MD5Helper.CalculateMD5Hash("secret"));
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", MD5Helper.CalculateMD5Hash(""));
            // Characters outside ASCII are hashed as '?'.
            Assert.Equal(MD5Helper.CalculateMD5Hash("caf?"), MD5Helper.CalculateMD5Hash("café"));
        }
    }
}
