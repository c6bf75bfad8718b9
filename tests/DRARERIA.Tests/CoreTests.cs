/*
 * Checks the data layer, the MD5 key function and TaskSynchronizationScope through their public
 * calls. The two database tests first call Phone.Install, so each opens a fresh database in its
 * own temp folder and sees no rows left by other tests; the key and scope tests need no phone. The
 * scope test records its order in a shared step list and holds the first task open with a
 * TaskCompletionSource, so it can check both what has not started yet and the final order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DRARERIA.DataModels.Models;
using SQLite;
using Xunit;

namespace DRARERIA.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ButtonSettingIsSavedWithItsChildrenFoundByGuidUpdatedAndDeleted()
        {
            // A new documents folder and a new CORADAL mean the Single() calls below can only find
            // the rows this test saves.
            Phone.Install();
            var setting = new ButtonSetting();
            setting.EmailButtonSettings.Add(new EmailButtonSetting { GUID = "email-1", ButtonCaption = "Email us", Subject = "Hi" });
            setting.CallButtonSettings.Add(new CallButtonSetting { GUID = "call-1", PhoneNumber = "5550100" });
            setting.SurveyButtonSettings.Add(new SurveyButtonSetting { GUID = "survey-1", SurveyURL = "https://survey.example/" });
            // Only the parent is saved; reading it back through GetAllWithChildren checks that all
            // three child lists were stored with their fields.
            DRARERIA.Dal.ButtonSettings.SaveChanges(setting);

            var read = DRARERIA.Dal.ButtonSettings.GetAllWithChildren().Single();
            Assert.Equal("Hi", read.EmailButtonSettings.Single().Subject);
            Assert.Equal("5550100", read.CallButtonSettings.Single().PhoneNumber);
            Assert.Equal("https://survey.example/", read.SurveyButtonSettings.Single().SurveyURL);

            var call = DRARERIA.Dal.CallButtonSettings.GetByGUID("call-1");
            // The child found by its GUID holds the parent's Id in ButtonSettingId, so saving the
            // parent filled in the foreign key.
            Assert.Equal(read.Id, call.ButtonSettingId);
            call.PhoneNumber = "5550199";
            DRARERIA.Dal.CallButtonSettings.SaveChanges(call);
            Assert.Equal("5550199", DRARERIA.Dal.ButtonSettings.GetAllWithChildren().Single().CallButtonSettings.Single().PhoneNumber);

            // Delete is expected to return the number of rows removed, 1 here; after it, neither
            // the GUID lookup nor the parent's child list may still hold the row.
            Assert.Equal(1, DRARERIA.Dal.CallButtonSettings.Delete(call));
            Assert.Null(DRARERIA.Dal.CallButtonSettings.GetByGUID("call-1"));
            Assert.Empty(DRARERIA.Dal.ButtonSettings.GetAllWithChildren().Single().CallButtonSettings);
        }

        [Fact]
        public void DatabaseOfAnotherVersionIsRecreatedEmpty()
        {
            Phone.Install();
            // A database with user_version 1 and one hymn row is written at the file name the data
            // layer is expected to open, before any CORADAL touches it.
            var path = Path.Combine(TestDevice.Documents, "DRARERIADb.db3");
            using (var old = new SQLiteConnection(path))
            {
                old.Execute("create table hymn (Id integer primary key, Title varchar)");
                old.Execute("insert into hymn (Title) values ('old')");
                old.Execute("PRAGMA user_version=1;");
            }

            // A new CORADAL has to notice the version mismatch: the asserts expect user_version 2
            // and an empty hymn table, so the old row is dropped, not migrated.
            var conn = new CORADAL().Conn;

            Assert.Equal(2, conn.ExecuteScalar<int>("PRAGMA user_version;"));
            Assert.Empty(conn.Table<Hymn>().ToList());
            conn.Insert(new Hymn { Title = "new" });
            // A second CORADAL on the same file still sees the row just inserted, so the tables
            // are rebuilt only when the version differs, not at every open.
            Assert.Single(new CORADAL().Conn.Table<Hymn>().ToList());
        }

        [Fact]
        public void GenerateKeyIsTheUpperCaseHexMd5OfTheBinarySerialization()
        {
            var bytes = new MemoryStream();
#pragma warning disable SYSLIB0011
            // The expected key is built separately: the string's BinaryFormatter bytes, hashed
            // with MD5 and written as upper-case hex.
            new BinaryFormatter().Serialize(bytes, "Amazing Grace");
#pragma warning restore SYSLIB0011

            var key = MD5HashGenerator.GenerateKey("Amazing Grace");

            Assert.Equal(Convert.ToHexString(MD5.HashData(bytes.ToArray())), key);
            // 32 hex digits is the 16-byte MD5 digest; input that differs only in case must give
            // another key, and null must throw ArgumentNullException.
            Assert.Matches("^[0-9A-F]{32}$", key);
            Assert.NotEqual(key, MD5HashGenerator.GenerateKey("Amazing grace"));
            Assert.Throws<ArgumentNullException>(() => MD5HashGenerator.GenerateKey(null));
        }

        [Fact]
        public async Task TasksGivenWhileOneRunsStartAfterItEndsInOrderWithTheirOwnResults()
        {
            var scope = new TaskSynchronizationScope();
            var firstMayEnd = new TaskCompletionSource<bool>();
            var steps = new List<string>();

            // first starts at once and then waits on firstMayEnd, which keeps the scope busy; the
            // next three are handed in while it waits.
            var first = scope.RunAsync(async () => { steps.Add("first"); await firstMayEnd.Task; steps.Add("first ended"); return 1; });
            var second = scope.RunAsync(() => { steps.Add("second"); return Task.FromResult("two"); });
            // This delegate throws instead of returning a task; the test expects RunAsync itself
            // not to throw, but the returned task to fail, and the queue to go on to third.
            var failing = scope.RunAsync<int>(() => throw new InvalidOperationException("no task"));
            var third = scope.RunAsync(async () => { await Task.Yield(); steps.Add("third"); });
            // After 100 ms only "first" is recorded, so the second delegate has not even been
            // called while first is unfinished.
            await Task.Delay(100);
            Assert.Equal(new[] { "first" }, steps);

            firstMayEnd.SetResult(true);
            Assert.Equal(1, await first);
            Assert.Equal("two", await second);
            // WaitAsync limits each wait to five seconds, so a scope that stalls fails the test
            // instead of hanging it.
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing.WaitAsync(TimeSpan.FromSeconds(5)));
            await third.WaitAsync(TimeSpan.FromSeconds(5));
            // The order shows each task started only after the one before it ended, third
            // included, whose step comes after a Task.Yield.
            Assert.Equal(new[] { "first", "first ended", "second", "third" }, steps);
        }
    }
}
