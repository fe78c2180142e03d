/*
 * Connects a SQL Server accounting and customer database with a customer-zone REST API. The SQL
 * methods work on yearly invoice tables named from the current year. They build conference invoice
 * headers and copy row totals into them, look up customers and their contract rows by dic, and add
 * addendum rows, licence rows and recomputed customer sums. The API methods each create a fresh
 * HttpClient with a JSON Accept header and Basic authentication, store it in the shared static
 * client field, and dispose it once the awaited call returns. GetRatings uses the API side only:
 * it writes one event's ratings to a CSV file and records problems in an XML file.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Zverejnovanie.Entity;
using System.Net.Http.Formatting;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using NLog;
using System.Diagnostics.Eventing.Reader;

namespace Zverejnovanie
{
    public partial class Program
    {
        #region common

        /// <summary>
        /// Copies the invoice's row totals (spolu, dphz, dphs) into many sum columns of its header,
        /// sets zlf_je to 'A' and zlf_stav to 'N', and returns the new zf_suma taken from the
        /// OUTPUT clause. Both table names come from DateTime.Now.Year, so only invoices in the
        /// current year's pair of tables are touched.
        /// </summary>
        private static double UpdateHeader(string cisloFa, string connString)
        {
            // Table names cannot be SQL parameters, so they are concatenated. Only the year goes
            // into them, and cfakt stays a parameter.
            string tabf = "uco_faktur" + DateTime.Now.Year;
            string tabr = "uco_fakria" + DateTime.Now.Year;

            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"UPDATE uf
                                                    set uf.suma = ur.spolu, uf.sumaku = ur.spolu, uf.sumakud = ur.spolu, uf.nedop = ur.spolu, uf.sumaku3 = ur.spolu, uf.nedop2 = ur.spolu, uf.suma2 = ur.spolu,
                                                    uf.sumazakl = ur.dphz, uf.sumadph = ur.dphs, uf.zlf_je = 'A', uf.zf_suma = ur.spolu, uf.zf_snev = ur.spolu, uf.zlf_stav = 'N'
                                                    output inserted.zf_suma
                                                    from " + tabf + " uf" +
                                                    " inner join " + tabr + " ur" +
                                                    @" on uf.cfakt = ur.cfakt
                                                    where uf.cfakt = @cfakt "))
            {
                cmd.Parameters.AddWithValue("@cfakt", cisloFa);

                // The 0.00 argument is a double, matching this method's return type. The int
                // methods below pass 0 and the string ones pass "".
                return sql.SqlExecSingle(cmd, 0.00);
            }

        }

        /// <summary>
        /// Counts registrations in state 'R' per course and customer, across every course whose
        /// popis contains nazovSkolenia. Each RegistrationCyvatro holds id_skol, id_zakaz and that
        /// count. When nothing matches, the list comes back empty, not null.
        /// </summary>
        private static List<RegistrationCyvatro> GetPrihlasenia(string nazovSkolenia, string connString)
        {
            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"select id_skol, id_zakaz, count(*) as pocet_prihlasenych from zzy_skozak where id_skol in (select id_skol from zzy_skolen where popis like @nazovSkolenia )  AND stav = 'R' group by id_skol, id_zakaz"))
            {
                // Wrapping the name in % makes LIKE a contains-test, e.g. "ABC" becomes "%ABC%". A
                // % or _ inside the name still acts as a wildcard, and an empty name matches every
                // non-null popis.
                cmd.Parameters.AddWithValue("@nazovSkolenia", "%" + nazovSkolenia + "%");
                using (var tblPrihlasenia = sql.SqlExecDT(cmd))
                {
                    List<RegistrationCyvatro> prihlasenia = new List<RegistrationCyvatro>();

                    if (tblPrihlasenia.Rows.Count > 0)
                    {
                        for (int i = 0; i < tblPrihlasenia.Rows.Count; i++)
                        {
                            // count(*) is an int in SQL Server, so these unboxing casts match. A
                            // NULL id_skol or id_zakaz would make its cast throw
                            // InvalidCastException.
                            RegistrationCyvatro registrationCyvatro = new RegistrationCyvatro
                            {
                                id_skol = (int)tblPrihlasenia.Rows[i]["id_skol"],
                                id_zakaz = (int)tblPrihlasenia.Rows[i]["id_zakaz"],
                                pocet_prihlasenych = (int)tblPrihlasenia.Rows[i]["pocet_prihlasenych"]
                            };
                            prihlasenia.Add(registrationCyvatro);
                        }
                    }
                    return prihlasenia;
                }
            }
        }

        /// <summary>
        /// Sums mnoz over this year's invoice rows whose header belongs to the customer and whose
        /// predm2 contains "ID " plus the course number. Here tabf names the row table and tabh the
        /// header table.
        /// </summary>
        private static int GetPrihlaseniaZakaznik(int skolenie, int zakaznik, string connString)
        {
            string tabf = "uco_fakria" + DateTime.Today.Year;
            string tabh = "uco_faktur" + DateTime.Today.Year;

            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"select sum(mnoz) from " + tabf + " ur inner join " + tabh + " uh on uh.cfakt = ur.cfakt where uh.id_obyv = @zakaznik and uh.predm2 like @predm2"))
            {
                cmd.Parameters.AddWithValue("@zakaznik", zakaznik);
                // This is a substring test. For skolenie 1005 the pattern is "%ID 1005%", which
                // finds the predm2 that CreateHeader writes for that course. A shorter number such
                // as 100 would also match "ID 1005".
                cmd.Parameters.AddWithValue("@predm2", "%ID " + skolenie + "%");
                return sql.SqlExecSingle(cmd, 0);
            }
        }

        /// <summary>
        /// Inserts one issued invoice header (typ_f 'O', typ_f2 'Z') for a customer's course
        /// registration and returns "id_fakt;cfakt". It takes the next invoice number, builds cfakt
        /// from the year and that number, and reads the customer's rodcis as variable symbol. It
        /// then runs one batch that advances the table's counter in zzx_indexy and inserts the row
        /// inside a transaction.
        /// </summary>
        private static string CreateHeader(int idSkolenia, int idZakaznika, string connString)
        {
            int rok = DateTime.Today.Year;
            string tabf = "uco_faktur" + rok;
            string predmet = "";
            // Substring(2, 2) of a four-digit year keeps its last two digits, which start cfakt.
            string vsk = rok.ToString().Substring(2, 2);
            int cislo = 0;
            string variabilny = "";
            string konstantny = "";

            // Only these four course ids set predmet and konstantny. Any other id leaves both as
            // empty strings, and the insert still runs with them.
            switch (idSkolenia)
            {
                case 1005:
                    predmet = "21.09.2026, ID 1005";
                    konstantny = @"20260921";
                    break;
                case 1006:
                    predmet = "21.-22.09.2026, ID 1006";
                    konstantny = @"20260922";
                    break;
                case 1007:
                    predmet = "07.-08.12.2026, ID 1007";
                    konstantny = @"20261208";
                    break;
                case 1008:
                    predmet = "07.12.2026, ID 1008";
                    konstantny = @"20261207";
                    break;
            }

            Sql sql = new Sql(connString);
            // ISNULL makes the number 1 when the table has no O/Z header yet. Otherwise it is the
            // highest cislo plus one, e.g. 41 gives 42.
            using (var cmd = new SqlCommand(@"SELECT ISNULL((SELECT MAX(cislo)+1 FROM  " + tabf + " WHERE typ_f = 'O' and typ_f2 = 'Z'), 1)"))
            {
                cislo = sql.SqlExecSingle(cmd, 0);
            }

            // If cislo is 0, vsk stays just the two year digits.
            if (cislo > 0)
            {
                // With year digits "31" and cislo 42, PadLeft gives "00042" and vsk becomes
                // "3100042". A cislo above 99999 is not cut, so 123456 gives "31123456".
                vsk += cislo.ToString().PadLeft(5, '0');
            }

            Sql sqlo = new Sql(connString);
            // The customer's rodcis becomes both vs and, zero-padded, vs0.
            using (var cmd = new SqlCommand(@"SELECT rodcis FROM ouz_obyv WHERE id_obyv = @idzakaz "))
            {
                cmd.Parameters.AddWithValue("@idzakaz", idZakaznika);

                variabilny = sqlo.SqlExecSingle(cmd, "");
            }
                      
            try
            {
                StringBuilder cmd = new StringBuilder();
                cmd.Append(@"BEGIN TRANSACTION ");
                cmd.Append(@"DECLARE @index INT; ");
                // SET @index = posl_index = 1 + posl_index increments the counter and copies the
                // new value into @index in one statement, and the insert uses that value as
                // id_fakt. If zzx_indexy has no row for this table name, @index stays NULL.
                cmd.Append(@"UPDATE zzx_indexy SET @index = posl_index = 1 + posl_index WHERE tabulka = '" + tabf + "'; ");
                // OUTPUT inserted.id_fakt makes the insert return the new id, which ExecuteScalar
                // picks up below.
                cmd.Append(@"INSERT INTO [dbo].[" + tabf + @"] ([id_fakt],[cfakt],[typ_f],[typ_f2],[min_r],[rok],[cislo],[l_cislo],[cislo_ext],[ufa_nulova],[stav],[stavu],[typ_u],[dat_r],[dat_v],[dat_z],[dat_s],[dat_u],[predm1],[predm2],
                        [id_banu],[cuctu],[kban],[iban],[kk],[vs],[ss],[id_obyv],[kod2],[clnroz],[kod_str],[vs0],[dat_vytd],[cas_vytd],[sumyv_ske],[vcm],[perio_ppf],[dobr_je],[modat]) OUTPUT inserted.id_fakt ");
                // DATEADD(dd, DATEDIFF(dd, 0, x), 0) strips the time of day. So dat_r, dat_v,
                // dat_z, dat_u and dat_vytd get today at midnight and dat_s gets the due day at
                // midnight. modat keeps GETDATE() with its time, and dobr_je is fixed at 'N'.
                cmd.Append(@"VALUES (@index, @cfakt, @typ_f, @typ_f2, @min_r, @rok, @cislo, @l_cislo, @cislo_ext, @ufa_nulova, @stav, @stavu, @typ_u, DATEADD(dd, DATEDIFF(dd, 0, GETDATE()), 0), DATEADD(dd, DATEDIFF(dd, 0, GETDATE()), 0), DATEADD(dd, DATEDIFF(dd, 0, GETDATE()), 0) ,DATEADD(dd, DATEDIFF(dd, 0, @dat_s), 0), DATEADD(dd, DATEDIFF(dd, 0, GETDATE()), 0), @predm1, @predm2, @id_banu, @cuctu, @kban, @iban, @kk, @vs, @ss, @id_obyv, @kod2, @clnroz, @kod_str, @vs0, DATEADD(dd, DATEDIFF(dd, 0, GETDATE()), 0), @cas_vytd, @sumyv_ske, @vcm, @perio_ppf, 'N', GETDATE());");
                cmd.Append(@"COMMIT ");

                using (SqlConnection conn = new SqlConnection(connString))
                {
                    using (SqlCommand command = new SqlCommand(cmd.ToString()))
                    {
                        try
                        {
                            // The connection opens before the parameters are added. The using
                            // blocks close it when the method returns.
                            conn.Open();
                            command.Connection = conn;
                            command.Parameters.AddWithValue("@cfakt", vsk);
                            command.Parameters.AddWithValue("@typ_f ", 'O');
                            command.Parameters.AddWithValue("@typ_f2", 'Z');
                            command.Parameters.AddWithValue("@min_r", 'N');
                            command.Parameters.AddWithValue("@rok", DateTime.Today.Year.ToString());
                            command.Parameters.AddWithValue("@l_cislo", cislo);
                            command.Parameters.AddWithValue("@cislo", cislo.ToString());
                            command.Parameters.AddWithValue("@cislo_ext", vsk);
                            command.Parameters.AddWithValue("@ufa_nulova", 'N');
                            command.Parameters.AddWithValue("@stav", 'V');
                            command.Parameters.AddWithValue("@stavU", 'Z');
                            command.Parameters.AddWithValue("@typ_u", 'B');
                            // The due date is 14 days after today, e.g. the 3rd of a month gives
                            // the 17th.
                            command.Parameters.AddWithValue("@dat_s", DateTime.Today.AddDays(14));
                            command.Parameters.AddWithValue("@predm1", "Konferencia CYVATRO 2026");
                            command.Parameters.AddWithValue("@predm2", predmet);
                            command.Parameters.AddWithValue("@id_banu", 1);
                            command.Parameters.AddWithValue("@cuctu", "2623481276");
                            command.Parameters.AddWithValue("@kban", "1100");
                            command.Parameters.AddWithValue("@iban", "SK7811000000002623481276");
                            command.Parameters.AddWithValue("@kk", "0308");
                            command.Parameters.AddWithValue("@vs", variabilny);
                            command.Parameters.AddWithValue("@ss", konstantny);
                            command.Parameters.AddWithValue("@id_obyv", idZakaznika);
                            command.Parameters.AddWithValue("@kod2", 318);
                            command.Parameters.AddWithValue("@clnroz", 55);
                            command.Parameters.AddWithValue("@kod_str", "01");
                            // PadLeft fills to ten characters from the left, e.g. "12345" becomes
                            // "0000012345". A longer rodcis stays unchanged.
                            command.Parameters.AddWithValue("@vs0", variabilny.PadLeft(10, '0'));
                            // Time of issue as eight characters, for example "14:05:09".
                            command.Parameters.AddWithValue("@cas_vytd", DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                            command.Parameters.AddWithValue("@sumyv_ske", 'E');
                            command.Parameters.AddWithValue("@vcm", 'N');
                            command.Parameters.AddWithValue("@perio_ppf", 'X');


                            // ExecuteScalar returns the first column of the first row, here the
                            // output id_fakt, and ChangeType turns it into text, e.g. 5120 becomes
                            // "5120".
                            var rowid = Convert.ChangeType(command.ExecuteScalar(), typeof(string));

                            // The two parts are joined by ';', e.g. "5120;3100042".
                            return rowid + ";" + vsk;
                        }
                        catch (Exception ex)
                        {
                            // On failure the connection is closed here before the exception goes
                            // up to the outer catch.
                            if (conn.State == ConnectionState.Open)
                            {
                                conn.Close();
                            }
                            throw ex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Counts customers of type Z or R with this dic. GetZakaznikZaklZml and GetZakaznikZmlAll
        /// find the customer through a "= (subquery)" over the same filter. SQL Server raises an
        /// error there when the subquery returns more than one id, so a count of exactly 1 is the
        /// case in which they can run.
        /// </summary>
        private static int GetZakaznikCount(string dic, string connString)
        {
            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"select count(*) from zzy_zakaz where dic = @dic and typ_z in ('Z', 'R')"))
            {
                cmd.Parameters.AddWithValue("@dic", dic);
                return sql.SqlExecSingle(cmd, 0);
            }
        }

        /// <summary>
        /// Loads each Z or R customer with this dic as a Zakaznik with id, population (pocoby) and
        /// typ_o. No match gives an empty list.
        /// </summary>
        private static List<Zakaznik> GetZakaznik(string dic, string connString)
        {
            Sql sql = new Sql(connString);
            List<Zakaznik> zakaznici = new List<Zakaznik>();
            using (var cmd = new SqlCommand(@"select id_zakaz, pocoby, typ_o from zzy_zakaz where dic = @dic and typ_z in ('Z', 'R')"))
            {
                cmd.Parameters.AddWithValue("@dic", dic);
                using (var tblZakaznik = sql.SqlExecDT(cmd))
                {
                    if (tblZakaznik.Rows.Count > 0)
                    {
                        for (int i = 0; i < tblZakaznik.Rows.Count; i++)
                        {
                            // A NULL in any of these three columns makes its cast throw
                            // InvalidCastException. typ_o must come back as text for the string
                            // cast.
                            Zakaznik zakaznik = new Zakaznik
                            {
                                Id = (int)tblZakaznik.Rows[i]["id_zakaz"],
                                PocetObyv = (int)tblZakaznik.Rows[i]["pocoby"],
                                TypO = (string)tblZakaznik.Rows[i]["typ_o"]
                            };
                            zakaznici.Add(zakaznik);
                        }
                    }
                }
            }
            return zakaznici;
        }

        /// <summary>
        /// Returns the czml of the customer's contract row that has typ_up 'U', jezru 'N' and
        /// tyz_zml 'Z'. The "=" subquery needs exactly one customer with this dic to find anything
        /// without an error.
        /// </summary>
        private static string GetZakaznikZaklZml(string dic, string connString)
        {
            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"select czml from zzy_zakzml where id_zakaz = (select id_zakaz from zzy_zakaz where dic = @dic and typ_z in ('Z', 'R')) and typ_up = 'U' and jezru = 'N' and tyz_zml = 'Z'"))
            {
                cmd.Parameters.AddWithValue("@dic", dic);
                return sql.SqlExecSingle(cmd, "");
            }
        }

        /// <summary>
        /// Loads every contract row of the customer with typ_up 'U' and jezru 'N', of any tyz_zml,
        /// as ZmluvaZakaznika objects. Only pozn tolerates NULL and becomes string.Empty. A NULL in
        /// any other read column makes its cast throw.
        /// </summary>
        private static List<ZmluvaZakaznika> GetZakaznikZmlAll(string dic, string connString)
        {
            Sql sql = new Sql(connString);
            List<ZmluvaZakaznika> zakaznici = new List<ZmluvaZakaznika>();
            using (var cmd = new SqlCommand(@"select id_zakaz, czml, tyz_zml, pc, pocoby, ci_d, pozn, zzm_period  FROM zzy_zakzml where id_zakaz = (select id_zakaz from zzy_zakaz where dic = @dic and typ_z in ('Z', 'R')) and typ_up = 'U' and jezru = 'N'"))
            {
                cmd.Parameters.AddWithValue("@dic", dic);
                using (var tblZakaznik = sql.SqlExecDT(cmd))
                {
                    if (tblZakaznik.Rows.Count > 0)
                    {
                        for (int i = 0; i < tblZakaznik.Rows.Count; i++)
                        {
                            ZmluvaZakaznika zakaznik = new ZmluvaZakaznika()
                            {
                                Id = (int)tblZakaznik.Rows[i]["id_zakaz"],
                                CisloZml = (string)tblZakaznik.Rows[i]["czml"],
                                TypZmluvy = (string)tblZakaznik.Rows[i]["tyz_zml"],
                                PocetObyv = (int)tblZakaznik.Rows[i]["pocoby"],
                                Pc = (int)tblZakaznik.Rows[i]["pc"],
                                CisloDodatku = (int)tblZakaznik.Rows[i]["ci_d"],
                                Poznamka = tblZakaznik.Rows[i]["pozn"].Equals(DBNull.Value) == true ? string.Empty : tblZakaznik.Rows[i]["pozn"].ToString(),
                                Period = (int)tblZakaznik.Rows[i]["zzm_period"]
                            };
                            zakaznici.Add(zakaznik);
                        }
                    }
                    return zakaznici;
                }
            }
        }

        /// <summary>
        /// Inserts one addendum row in zzy_zakzml for the customer under contract cisloZmluvy,
        /// numbered cisDod + 1, and returns SqlExec's result. The amount pc depends on TypO and,
        /// for M, O and S, on the population. The form argument is not read here.
        /// </summary>
        private static bool CreateDodatok(EmailForm form, Zakaznik zakaznik, string cisloZmluvy, int cisDod, string datum, int period, string connString)
        {
            int pc = 0;
            // Tiers for M, O and S: PocetObyv 1000 gives 60, 1001 and 3000 give 100, and 3001
            // gives 160. A TypO not listed leaves pc at 0.
            switch (zakaznik.TypO)
            {
                case "M":
                case "O":
                case "S":
                    if (zakaznik.PocetObyv <= 1000)
                        pc = 60;
                    if ((zakaznik.PocetObyv) > 1000 && (zakaznik.PocetObyv <= 3000))
                        pc = 100;
                    if (zakaznik.PocetObyv > 3000)
                        pc = 160;
                    break;
                case "K":
                    pc = 100;
                    break;
                case "B":
                case "D":
                    pc = 160;
                    break;
                case "N":
                    pc = 60;
                    break;
            }

            // The new row uses the incremented value, e.g. cisDod 2 and contract "123" give ci_d 3
            // and czml "123 D3".
            cisDod += 1;

            Sql sql = new Sql(connString);
            // The pc column here is not the local pc. It is the customer's highest pc plus one,
            // computed inside the INSERT, and it is NULL when the customer has no zzy_zakzml row
            // yet because MAX over no rows is NULL. The local pc goes to suma_sp and
            // zzm_suma_sp_bi. modat gets yesterday at midnight through the "- 1", and pozn embeds
            // the formatted date.
            using (var cmd = new SqlCommand(@"INSERT INTO [dbo].[zzy_zakzml]([id_zakaz], [ci_zkl], [ci_d], [pocoby], [pc], [typ_up], [stav], [je_zklz], [tyz_zml], [bonus], [jezru], [czml], [datum],  [datsp], [suma], [suma_sl], [suma_sp], [suma_sp_sl], [s_dph], [zzm_period], [zzm_suma_sp_obd], [zzm_suma_sp_bi], [zzm_suma_sp_obd_bi], [faktov], [pozn], [jepozn], [modat] )VALUES ( @idZakaz, @ciZkl, @ciD, @pocOby, (SELECT MAX(pc) + 1 FROM zzy_zakzml WHERE id_zakaz = @idZakaz), 'U', 'A', 'N', 'D', 'N', 'N', @czml,  @datum, '2027-01-01', 0, 'nula', @sumaSp, @sumaSpSl, 'A', @zzmPeriod, @zzmSumaspobd, @zzmSuma_sp_bi, @zzmSuma_sp_obd_bi, 'A', CONCAT('E-faktúry (e-mail ', @datum, ')'), 'A', DATEADD(dd, DATEDIFF(dd, 0, GETDATE()) - 1, 0))"))
            {
                cmd.Parameters.AddWithValue("@idZakaz", zakaznik.Id);
                cmd.Parameters.AddWithValue("@ciZkl", cisloZmluvy);
                cmd.Parameters.AddWithValue("@ciD", cisDod);
                cmd.Parameters.AddWithValue("@pocOby", zakaznik.PocetObyv);
                cmd.Parameters.AddWithValue("@czml", cisloZmluvy + " D" + cisDod);
                // datum must be exactly in yyyyMMdd form and is rewritten as yyyy-MM-dd. Any other
                // form makes ParseExact throw FormatException before the insert runs.
                cmd.Parameters.AddWithValue("@datum", DateTime.ParseExact(datum, "yyyyMMdd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd"));
                cmd.Parameters.AddWithValue("@sumaSp", pc);
                // The amount in words: 100 and 60 get their own text, and every other value gets
                // the third one.
                cmd.Parameters.AddWithValue("@sumaSpSl", pc == 100 ? "jednosto" : pc == 60 ? "šesťdesiat" : "jednostošesťdesiat");
                cmd.Parameters.AddWithValue("@zzmPeriod", period);
                // Integer division truncates, e.g. period 6 and pc 100 give 600 / 12 = 50, while
                // period 7 and pc 100 give 700 / 12 = 58.
                cmd.Parameters.AddWithValue("@zzmSumaspobd", period * pc / 12);
                cmd.Parameters.AddWithValue("@zzmSuma_sp_bi", pc);
                cmd.Parameters.AddWithValue("@zzmSuma_sp_obd_bi", period * pc / 12);
                return sql.SqlExec(cmd);
            }
        }

        private static bool UpdateZakSumy(int id, string cisloZmluvy, string connString)
        {
            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"UPDATE zzy_zakaz SET suma_f = (SELECT sum(suma) FROM zzy_zakzml where id_zakaz = @idZakaz and typ_up = 'U' and jezru = 'N' and isnull(czml, '') <> ''), suma_h = (SELECT sum(zzm_suma_sp_obd) FROM zzy_zakzml where id_zakaz = @idZakaz and typ_up = 'U' and jezru = 'N' and isnull(czml, '') <> '') WHERE id_zakaz = @idZakaz"))
            {
                cmd.Parameters.AddWithValue("@idZakaz", id);
                cmd.Parameters.AddWithValue("@ciZml", cisloZmluvy);
                return sql.SqlExec(cmd);
            }
        }

        /// <summary>
        /// Adds two zzy_liczak rows for the customer in one transaction. Both get pc_l = the
        /// customer's highest pc in zzy_zakzml, which after CreateDodatok is the addendum just
        /// inserted, so the order of those two calls decides which row they attach to. The second
        /// row's modl equals the first row's id_lic.
        /// </summary>
        private static bool CreateLicencie(int id, string connString)
        {
            Sql sql = new Sql(connString);
            using (var cmd = new SqlCommand(@"BEGIN TRANSACTION;INSERT INTO [dbo].[zzy_liczak] ([typ_l], [typ_s], [id_zakaz], [pc_l], [id_lic00], [id_lic], [modl], [fobl], [hodnota], [cena], [cena2], [datpl], [jezru], [mokod], [modat]) VALUES ('V', 1, @idZakaz, (SELECT MAX(pc) FROM zzy_zakzml WHERE id_zakaz = @idZakaz), 3100000, 31, 0, 0, 'A', 0, 0, '2027-01-01', 'N', 0, DATEADD(dd, DATEDIFF(dd, 0, GETDATE()) - 1, 0));INSERT INTO [dbo].[zzy_liczak] ([typ_l], [typ_s], [id_zakaz], [pc_l], [id_lic00], [id_lic], [modl], [fobl], [hodnota], [cena], [cena2], [datpl], [jezru], [mokod], [modat]) VALUES ('V', 1, @idZakaz, (SELECT MAX(pc) FROM zzy_zakzml WHERE id_zakaz = @idZakaz), 3114000, 3114, 31, 3114, 'A', 0, 0, '2027-01-01', 'N', 0, DATEADD(dd, DATEDIFF(dd, 0, GETDATE()) - 1, 0));COMMIT TRANSACTION"))
            {
                cmd.Parameters.AddWithValue("@idZakaz", id);
                return sql.SqlExec(cmd);
            }
        }

        /// <summary>
        /// Exports one event's ratings to a semicolon-separated CSV file and records failures in
        /// getEventRatings.xml.out in the working directory. eventId is looked up as the event's
        /// original_id, and the portal's own event id then selects the ratings.
        /// </summary>
        private static async Task GetRatings(string eventId, string path = "")
        {
            XDocument results = new XDocument(
                    new XElement("results")
                );

            try
            {
                // Convert.ToInt32 throws FormatException for non-numeric text. The catch below
                // turns that into an error entry.
                Event @event = await GetEvent(Convert.ToInt32(eventId));
                if (@event != null)
                {
                    List<EventRating> ratings = await GetEventRatings(@event.id);
                    if (ratings.Count > 0)
                    {
                        // The file name carries the event id and a timestamp, e.g. eventId "77"
                        // gives "EventRatings_77_" plus yyyyMMdd_HHmmss plus ".csv". The
                        // StreamWriter's false argument overwrites an existing file of that name.
                        string fileName = "EventRatings_" + eventId + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
                        if (!string.IsNullOrEmpty(path))
                            fileName = Path.Combine(path, fileName);

                        using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
                        {
                            writer.WriteLine($"Content;Presentation;Lector;Applicability;Conditions;WouldAttend;Comment;FilledBy;Email");
                            // Only comments and filled_by go through CsvExporter.Escape. The
                            // rating values and email are written as they come.
                            foreach (var rating in ratings)
                                writer.WriteLine($"{rating.content_rating};{rating.presentation_rating};{rating.lector_rating};{rating.applicability_rating};{rating.conditions_rating};{rating.would_you_attend_again};{CsvExporter.Escape(rating.comments)};{CsvExporter.Escape(rating.filled_by)};{rating.email}");
                        };

                        // Returning inside try still runs finally, so a successful export also
                        // saves the XML file, holding only an empty results element.
                        return;
                    }
                    else
                    {
                        results.Root.Add(
                            new XElement("error",
                                new XElement("event_id", eventId),
                                new XElement("message", "Nenájdené žiadne hodnotenia.")
                            )
                        );
                    }
                }
                else
                {
                    results.Root.Add(
                            new XElement("error",
                                new XElement("event_id", eventId),
                                new XElement("message", "Nepodarilo sa nájsť školenie.")
                            )
                        );
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred when there is one, since it usually
                // holds the actual cause.
                results.Root.Add(
                            new XElement("error",
                                new XElement("message", (ex.InnerException ?? ex).Message),
                                new XElement("error", "Chyba pri získavaní hodnotení školenia.")
                            )
                        );
            }
            finally
            {
                // Saved on every path, overwriting the previous run's file.
                results.Save("getEventRatings.xml.out");
            }
        }

        #endregion

        #region API
        /// <summary>
        /// Accepts the certificate of the customer-zone API, for which the API calls set this
        /// callback.
        /// </summary>
        static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        /// <summary>
        /// Makes the client that the calls below share, set up as in DeleteContract: JSON answers,
        /// Basic authentication and the certificate rule.
        /// </summary>
        static HttpClient NewClient()
        {
            // A new client per call. The using in each wrapper disposes it, so no client is reused
            // across calls.
            HttpClient newClient = new HttpClient();
            newClient.BaseAddress = new Uri(url);
            newClient.DefaultRequestHeaders.Accept.Clear();
            newClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Basic authentication sends Base64 of "name:password" in ASCII, e.g. "user" and "pw"
            // give "dXNlcjpwdw==".
            var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
            newClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            // ServerCertificateValidationCallback is a static ServicePointManager setting. Once
            // set, it stays in force for the whole process and for connections made by other code
            // too. It is only set when url equals this one address.
            if (url == @"https://www.portal-host.example/customer_zone/api/")
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);

            return newClient;
        }

        /// <summary>
        /// Maps the source system's customer number to the portal's customer id. 0 means the
        /// portal has no such customer.
        /// </summary>
        static async Task<int> GetCustNo(int originalId)
        {
            // using (client = ...) stores the new client in the shared static client field and
            // disposes it once the awaited call returns.
            using (client = NewClient())
            {
                CustomerSearchResult result = await GetCustNoAsync(url + "customers/?original_id=" + originalId.ToString());
                // If results is null, results?.Length is null and "null > 0" is false, so the
                // method returns 0. Otherwise it returns the first match's portal id.
                return result.results?.Length > 0 ? result.results[0].id : 0;
            }
        }

        static async Task<UserResult> GetUser(string username)
        {
            using (client = NewClient())
            {
                // EscapeDataString keeps reserved characters out of the query, e.g. "a b&c"
                // becomes "a%20b%26c".
                return await GetUserAsync(url + "users/?username=" + Uri.EscapeDataString(username));
            }
        }

        /// <summary>
        /// All persons of one portal customer. None, or a failed call, gives an empty list.
        /// </summary>
        static async Task<List<Person>> GetPersons(int customer)
        {
            using (client = NewClient())
            {
                PersonSearchResult result = await GetPersonAsync(url + "persons/?customer=" + customer.ToString());
                // A null results array is turned into an empty list, so callers can iterate
                // without a null check.
                return result.results?.ToList() ?? new List<Person>();
            }
        }

        static async Task<List<Invoice>> GetInvoices(int customer)
        {
            using (client = NewClient())
            {
                InvoiceSearchResult result = await GetInvoicesAsync(url + "invoices/?customer=" + customer.ToString());
                // Same rule: no invoices gives an empty list.
                return result.results?.ToList() ?? new List<Invoice>();
            }
        }

        static async Task<List<Contract>> GetContracts(int customer)
        {
            using (client = NewClient())
            {
                ContractSearchResult result = await GetContractsAsync(url + "contracts/?customer=" + customer.ToString());
                // Same rule: no contracts gives an empty list.
                return result.results?.ToList() ?? new List<Contract>();
            }
        }

        /// <summary>
        /// The portal's contracts with this contract number.
        /// </summary>
        static async Task<List<Contract>> GetContract(string number)
        {
            using (client = NewClient())
            {
                // The number is escaped, e.g. "A/1" becomes "A%2F1", so a slash cannot change the
                // path.
                ContractSearchResult result = await GetContractsAsync(url + "contracts/?contract_number=" + Uri.EscapeDataString(number));
                return result.results?.ToList() ?? new List<Contract>();
            }
        }

        static async Task<Event> GetEvent(int originalId)
        {
            using (client = NewClient())
            {
                // Returns whatever GetEventAsync yields. GetRatings treats a null result as "event
                // not found".
                return await GetEventAsync(url + "events/?original_id=" + originalId.ToString());
            }
        }

        static async Task<List<EventRating>> GetEventRatings(int eventId)
        {
            using (client = NewClient())
            {
                EventRatingsResult result = await GetEventRatingsAsync(url + "event_ratings/?event=" + eventId.ToString());
                // eventId here is the portal's event id, not the original_id that GetEvent takes.
                return result.results?.ToList() ?? new List<EventRating>();
            }
        }

        static async Task<Invoice> SendInvoice(Invoice invoice)
        {
            using (client = NewClient())
            {
                // UploadInvoiceAsync receives only the invoice, with no URL from this method.
                return await UploadInvoiceAsync(invoice);
            }
        }

        static async Task<UserResult> CreateUser(Person person)
        {
            using (client = NewClient())
            {
                // Sent to the users collection address, url + "users/".
                return await SendUserAsync(url + "users/", person);
            }
        }

        static async Task<PersonResult> CreatePerson(Person person)
        {
            using (client = NewClient())
            {
                // Sent to the persons collection address.
                return await SendPersonAsync(url + "persons/", person);
            }
        }

        static async Task<ContractResult> SendContract(Contract contract)
        {
            using (client = NewClient())
            {
                // Sent to the contracts collection address.
                return await SendContractAsync(url + "contracts/", contract);
            }
        }

        static async Task<LicenseResult> SendLicense(License license)
        {
            using (client = NewClient())
            {
                // Sent to the licenses collection address.
                return await SendLicenseAsync(url + "licenses/", license);
            }
        }

        /// <summary>
        /// Writes the login back at its item address, so user.Id must hold the portal's id.
        /// </summary>
        static async Task<UserResult> UpdateUser(UserResult user)
        {
            using (client = NewClient())
            {
                // Only id, username, email and is_active are copied into the body. Other data in
                // UserResult is not sent.
                User update = new User { id = user.Id, username = user.Username, email = user.Email, is_active = user.Is_active };
                return await UpdateUserAsync(url + "users/" + user.Id.ToString() + "/", update);
            }
        }

        static async Task<UserResult> ResetPassword(int id)
        {
            using (client = NewClient())
            {
                // For id 12 the address is url + "users/12/reset_password/".
                return await ResetPwdAsync(url + "users/" + id.ToString() + "/reset_password/");
            }
        }

        static async Task<EventResult> SendEvent(Event ev)
        {
            using (client = NewClient())
            {
                // The same helper as UpdateEvent: here the collection address with false, there
                // the item address with true.
                return await UploadEventAsync(url + "events/", ev, false);
            }
        }

        /// <summary>
        /// Replaces the event at its item address, so ev.id must hold the portal's id.
        /// </summary>
        static async Task<EventResult> UpdateEvent(Event ev)
        {
            using (client = NewClient())
            {
                return await UploadEventAsync(url + "events/" + ev.id.ToString() + "/", ev, true);
            }
        }

        /// <summary>
        /// Sets up its client inline like NewClient, but with the contracts collection as base
        /// address, and passes the item address, e.g. contractId 15 gives url + "contracts/15/".
        /// The inner using replaces the client field, so the client from the outer using is no
        /// longer referenced by client inside the block.
        /// </summary>
        static async Task<ContractResult> DeleteContract(int contractId)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "contracts/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    // UriBuilder parses the text, and Uri.ToString() gives the normalised absolute
                    // address passed to the helper.
                    UriBuilder builder = new UriBuilder(url + "contracts/" + contractId.ToString() + "/");

                    if (url == @"https://www.portal-host.example/customer_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await DeleteContractAsync(builder.Uri.ToString());
                }
            }
        }
        /// <summary>
        /// Same pattern as DeleteContract for the invoices collection, e.g. invoiceId 8 gives url +
        /// "invoices/8/".
        /// </summary>
        static async Task<InvoiceResult> DeleteInvoice(int invoiceId)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "invoices/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    UriBuilder builder = new UriBuilder(url + "invoices/" + invoiceId.ToString() + "/");

                    if (url == @"https://www.portal-host.example/customer_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await DeleteInvoiceAsync(builder.Uri.ToString());
                }
            }
        }
        /// <summary>
        /// Same pattern for persons, with the item address url + "persons/" + id + "/".
        /// </summary>
        static async Task<PersonResult> DeletePerson(int personId)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "persons/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    UriBuilder builder = new UriBuilder(url + "persons/" + personId.ToString() + "/");

                    if (url == @"https://www.portal-host.example/customer_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await DeletePersonAsync(builder.Uri.ToString());
                }
            }
        }

        /// <summary>
        /// Same pattern for users, with the item address url + "users/" + id + "/".
        /// </summary>
        static async Task<UserResult> DeleteUser(int userId)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "users/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    UriBuilder builder = new UriBuilder(url + "users/" + userId.ToString() + "/");

                    // Unlike the other methods, this checks url against a different address before
                    // setting the callback.
                    if (url == @"https://www.portal-host.example/user_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await DeleteUserAsync(builder.Uri.ToString());
                }
            }
        }

        /// <summary>
        /// Same pattern for customers, with the item address url + "customers/" + id + "/".
        /// </summary>
        static async Task<CustomerResult> DeleteCustomer(int customerId)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "customers/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    UriBuilder builder = new UriBuilder(url + "customers/" + customerId.ToString() + "/");

                    if (url == @"https://www.portal-host.example/customer_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await DeleteCustomerAsync(builder.Uri.ToString());

                }
            }
        }

        /// <summary>
        /// Creates a customer by sending to the collection address. client.BaseAddress.ToString()
        /// is url + "customers/" as set just above.
        /// </summary>
        static async Task<CustomerResult> CreateCustomer(Customer customer)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "customers/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    if (url == @"https://www.portal-host.example/customer_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await CreateCustomerAsync(client.BaseAddress.ToString(), customer);
                }
            }
        }

        /// <summary>
        /// Sends the customer to its item address, so customer.id must already hold the portal's
        /// id, e.g. 42 gives url + "customers/42/".
        /// </summary>
        static async Task<CustomerResult> UpdateCustomer(Customer customer)
        {
            using (client = new HttpClient())
            {
                using (client = new HttpClient())
                {
                    client.BaseAddress = new Uri(url + "customers/");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var byteArray = Encoding.ASCII.GetBytes(constUsername + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    UriBuilder builder = new UriBuilder(url + "customers/" + customer.id.ToString() + "/");

                    if (url == @"https://www.portal-host.example/customer_zone/api/")
                        ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                    return await UpdateCustomerAsync(builder.Uri.ToString(), customer);
                }
            }
        }
        #endregion
    }
}
