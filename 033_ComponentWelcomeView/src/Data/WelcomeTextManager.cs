/*
 * Stores welcome verse ranges in a SQL Server Compact database file in the application root folder
 * and reads them back for the welcome panel. Each call builds its own connection string from
 * DataSource, opens a short-lived connection and closes it again. Rows hold an Id, the string form
 * of a VerseRangeCollection and a LastUsed time. The reads catch an invalid database format, ask
 * FixDatabase to upgrade the file, and repeat themselves only when the upgrade reports success.
 */
#region Using Derectives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Transactions;

using Bible.Common;
using Bible.Common.Actions;
using Bible.Common.Data;

using Source.BibleData;

using System.Data.SqlServerCe;

#endregion

namespace Component.WelcomeView.Data
    {
    public static class WelcomeTextManager
        {

        const string WELCOME_SOURCE_FILENAME = "WelcomeBibleTexts.wt";

        /// <summary>
        /// Works as an upsert: the delete and the insert run inside one TransactionScope, so they
        /// are committed together only after Complete is reached, and an exception before that
        /// leaves the scope uncommitted.
        /// </summary>
        public static void AddWelcomeText(WelcomeText welcomeText)
            {
            // An empty Id is replaced on the caller's own object, so after the call the caller can
            // read the Id under which the row was stored.
            if (welcomeText.WelcomeTextId == Guid.Empty)
                welcomeText.WelcomeTextId = System.Guid.NewGuid();

            string connectionStr = CreateConnectionString();
            using (TransactionScope scope = new TransactionScope())
                {
                using (SqlCeConnection con = new SqlCeConnection(connectionStr))
                    {
                    // Deleting first means that adding the same Id twice replaces the row instead
                    // of inserting a second one.
                    string sqlQueryStr = "DELETE WelcomeText WHERE Id=@1";
                    SqlCeCommand command = new SqlCeCommand( sqlQueryStr, con );
                    command.Parameters.AddWithValue("@1", welcomeText.WelcomeTextId);
                    con.Open();
                    command.ExecuteNonQuery();

                    command.CommandText = "INSERT INTO WelcomeText (Id, TextLocation, LastUsed) VALUES ( @1, @2, @3)";

                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@1", welcomeText.WelcomeTextId);
                    // The range is stored as text; both reads rebuild it through the
                    // VerseRangeCollection string constructor, so the two forms must round-trip.
                    command.Parameters.AddWithValue("@2", welcomeText.TextRange.ToString());
                    // A new entry is stamped with the current time, so it sorts after every entry
                    // that was stamped earlier.
                    command.Parameters.AddWithValue("@3", DateTime.Now);

                    command.ExecuteNonQuery();
                    scope.Complete();
                    con.Close();
                    }
                }
            }


        /// <summary>
        /// Path of the database file; both the connection string and the upgrade in FixDatabase use
        /// it, so they always refer to the same file.
        /// </summary>
        private static string DataSource
            {
            get { return Path.Combine(CommonFunctions.GetApplicationRootFolder(), WELCOME_SOURCE_FILENAME); }
            }


        /// <summary>
        /// Returns the row with the oldest LastUsed, not a random one, and then stamps it with the
        /// current time, so repeated calls rotate through the rows. For example, if A was last used
        /// at 10:00 and B at 11:00, the first call returns A and moves it past B, and the next call
        /// returns B.
        /// </summary>
        public static WelcomeText GetRandomWelcomeTextLocation()
            {
            string connectionStr = CreateConnectionString();
            WelcomeText result = null;
            try
                {
                using (SqlCeConnection con = new SqlCeConnection(connectionStr))
                    {
                    var command = new SqlCeCommand();
                    command.Connection = con;
                    command.CommandText = "SELECT Id, TextLocation, LastUsed FROM WelcomeText ORDER BY LastUsed ASC";
                    con.Open();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                        {
                        int depth = reader.Depth;
                        /// only read once. Just need the first one which is oldest.
                        if (reader.Read())
                            {
                            result = new WelcomeText();
                            result.WelcomeTextId = reader.GetGuid(0);
                            result.TextRange = new VerseRangeCollection(reader.GetString(1));
                            }
                        }

                    // On an empty table no row was read, so nothing is updated and null is
                    // returned.
                    if (result != null)
                        {
                        command.Parameters.Clear();
                        command.CommandText = "UPDATE WelcomeText SET LastUsed = @1 WHERE Id = @2";
                        command.Parameters.AddWithValue("@1", DateTime.Now);
                        command.Parameters.AddWithValue("@2", result.WelcomeTextId);

                        command.ExecuteNonQuery();
                        }
                    con.Close();
                    }
                }
            catch (SqlCeInvalidDatabaseFormatException)
                {
                MessengerInfoMessage.SendMessage(Component.WelcomeView.Properties.Resources.ModuleName, Component.WelcomeView.Properties.Resources.FailedToReadRandomWelcomMessage);
                // Only a successful upgrade leads to a repeat of the whole read; if the upgrade
                // fails, the method falls through and returns null.
                if (FixDatabase())
                    return GetRandomWelcomeTextLocation();
                }
            catch (Exception)
                {
                // Any other failure only posts a message. If it happens in the UPDATE step, result
                // already holds the row, so that row is still returned even though its LastUsed
                // was not changed.
                MessengerInfoMessage.SendMessage(Component.WelcomeView.Properties.Resources.ModuleName, Component.WelcomeView.Properties.Resources.FailedToReadRandomWelcomMessage);
                }

            return result;
            }


        /// <summary>
        /// Returns null when no row has this Id or when a read fails; an empty Guid is rejected up
        /// front.
        /// </summary>
        public static WelcomeText GetWelcomeText(Guid welcomeTextId)
            {
            if (welcomeTextId == Guid.Empty)
                throw new ArgumentNullException("welcomeTextId");

            string connectionStr = CreateConnectionString();
            WelcomeText result = null;
            try
                {
                using (SqlCeConnection con = new SqlCeConnection(connectionStr))
                    {

                    var command = new SqlCeCommand();
                    command.Connection = con;
                    command.CommandText = "SELECT Id, TextLocation, LastUsed FROM WelcomeText WHERE Id=@id";

                    command.Parameters.AddWithValue("@id", welcomeTextId);
                    con.Open();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                        {
                        int depth = reader.Depth;
                        // The Id should match at most one row; if several rows matched, the loop
                        // would keep only the last one.
                        while (reader.Read())
                            {
                            result = new WelcomeText();
                            result.WelcomeTextId = reader.GetGuid(0);
                            result.TextRange = new VerseRangeCollection(reader.GetString(1));
                            }
                        }

                    con.Close();
                    }
                }
            catch (SqlCeInvalidDatabaseFormatException)
                {
                MessengerInfoMessage.SendMessage(Component.WelcomeView.Properties.Resources.ModuleName, Component.WelcomeView.Properties.Resources.FailedToReadWelcomeMessage);
                if (FixDatabase())
                    return GetWelcomeText(welcomeTextId);
                }
            catch (Exception)
                {
                MessengerInfoMessage.SendMessage(Component.WelcomeView.Properties.Resources.ModuleName, Component.WelcomeView.Properties.Resources.FailedToReadWelcomeMessage);
                }
            return result;
            }

        /// <summary>
        /// Unlike the reads, this method has no catch and no upgrade, so any database error reaches
        /// the caller. Deleting an Id that is not present changes nothing.
        /// </summary>
        internal static void RemoveWelcomeText(Guid welcomeTextId)
            {
            if (welcomeTextId == Guid.Empty)
                throw new ArgumentNullException("welcomeTextId");

            string connectionStr = CreateConnectionString();
            using (SqlCeConnection con = new SqlCeConnection(connectionStr))
                {
                string sqlQueryStr = "DELETE WelcomeText WHERE Id=@1";
                SqlCeCommand command = new SqlCeCommand(sqlQueryStr, con);
                command.Parameters.AddWithValue("@1", welcomeTextId);
                con.Open();
                command.ExecuteNonQuery();
                con.Close();
                }
            }

        private static string CreateConnectionString()
            {
            string connectionStr = SqlCeDataManagerSupport.CreateConnectionString(DataSource);
            return connectionStr;
            }


        /// <summary>
        /// A failed upgrade, or any exception from it, gives false, so callers stop instead of
        /// retrying.
        /// </summary>
        private static bool FixDatabase()
            {
            try
                {
                return SqlCeDataManagerSupport.UpgradeDatabase(DataSource);
                }
            catch
                {
                return false;
                }
            }

        private static void RunNonQuerySQL(string connectionStr, string sqlCeCommand, Collection<SqlCeParameter> parameters)
            {
            try // to correct possible data base error
                {
                using (SqlCeConnection con = new SqlCeConnection(connectionStr))
                    {
                    SqlCeCommand command = new SqlCeCommand(sqlCeCommand, con);
                    command.Parameters.AddRange(parameters.ToArray());
                    con.Open();
                    command.ExecuteNonQuery();
                    con.Close();
                    }
                }
            catch (SqlCeInvalidDatabaseFormatException)
                {
                if (FixDatabase())
                    RunNonQuerySQL(connectionStr, sqlCeCommand, parameters);
                }
            }
        }
    }
