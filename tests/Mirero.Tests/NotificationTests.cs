/*
 * Exercises the notification repository's send-record and user lookups, and the notification
 * subject repository, against seeded rows. Record builds send records for tenant 9051 and user 7,
 * using mail and the enable state unless they are overridden. The send-record test creates rows,
 * orders their creation times by Id, then reads, updates and deletes them in one unit of work. The
 * user and subject tests insert rows under test-only tenant ids and check which rows each call
 * returns.
 */
using Mirero.Saas.Authorization.Users;
using Mirero.Saas.Core.Share;
using Mirero.UserManagerment.Users.UserNotifications;
using Mirero.UserManagerment.Users.UserNotifications.SqlConstants;
using Xunit;

namespace Mirero.Tests
{
    [Collection("module")]
    public class NotificationTests
    {
        private readonly ModuleFixture _module;

        public NotificationTests(ModuleFixture module)
        {
            _module = module;
        }

        private static NotificationLogging Record(string content, TransmissionType type = TransmissionType.Mail, CodeStatus state = CodeStatus.enable)
        {
            return new NotificationLogging { TenantId = 9051, UserId = 7, Content = content, ContentType = "Register", TransmissionType = type, State = state };
        }

        [Fact]
        public async Task SendRecords_AreCreatedFoundUpdatedAndDeleted()
        {
            _module.Sql("DELETE FROM `NotificationLogging` WHERE `TenantId` = 9051");
            using (_module.UnitOfWork.Begin())
            {
                var repository = _module.Resolve<INotificationRepository>();
                for (var i = 0; i < 12; i++)
                {
                    Assert.True(await repository.CreateAsync(Record("mail" + i)));
                }
                await repository.CreateAsync(Record("sms", TransmissionType.SMS));
                await repository.CreateAsync(Record("used", state: (CodeStatus)1));
                // Spaces creation times a minute apart in Id order, so newest-first ordering
                // follows insert order.
                _module.Sql("UPDATE `NotificationLogging` SET `CreationTime` = '2026-01-01' + INTERVAL `Id` MINUTE WHERE `TenantId` = 9051");

                // The query asks for SMS and state 1. The mail list still returns mail records,
                // and the next assert shows it rewrites the query's type and state to Mail and
                // enable.
                var query = Record(null, TransmissionType.SMS, (CodeStatus)1);
                var mails = repository.GetUnusedMailListAsync(query);
                // Of the twelve mails, the ten newest come back newest first. Range(2, 10)
                // reversed runs mail11 down to mail2, so mail0 and mail1 fall outside; the SMS and
                // "used" records are excluded.
                Assert.Equal(Enumerable.Range(2, 10).Reverse().Select(i => "mail" + i), mails.Select(m => m.Content));
                Assert.Equal((TransmissionType.Mail, CodeStatus.enable), (query.TransmissionType, query.State));

                // GetUnusedAsync and GetAsync return their result directly, without await.
                var sms = repository.GetUnusedAsync(Record(null, TransmissionType.SMS));
                sms.Content = "changed";
                Assert.True(await repository.UpdateAsync(sms));
                var changed = repository.GetUnusedAsync(Record(null, TransmissionType.SMS));
                Assert.Equal("changed", changed.Content);
                Assert.NotNull(changed.LastModificationTime);
                // This record was never saved and has no Id set, so the update reports false.
                Assert.False(await repository.UpdateAsync(Record("none")));

                var used = repository.GetAsync(Record(null, state: (CodeStatus)1));
                Assert.Equal("used", used.Content);
                Assert.True(await repository.DeleteAsync(used.Id));
                // After deletion the lookup returns null, and a second delete of the same Id
                // reports false.
                Assert.Null(repository.GetAsync(used));
                Assert.False(await repository.DeleteAsync(used.Id));
            }
        }

        [Fact]
        public async Task GetUserAsync_MatchesNameWithEmailOrPhone_OrNameAlone()
        {
            _module.Sql("DELETE FROM `AbpUsers` WHERE `TenantId` IN (9052, 9053)");
            // Each tenant holds a user with the same user name, display name and phone, but a
            // different email.
            _module.Sql("INSERT INTO `AbpUsers` (`TenantId`, `UserName`, `UserChName`, `EmailAddress`, `PhoneNumber`, `IsEmailConfirmed`, `IsActive`) " +
                "VALUES (9052, 'li', '李', 'li@x.example', '555', 1, 1), (9053, 'li', '李', 'li3@x.example', '555', 1, 1)");
            using (_module.UnitOfWork.Begin())
            {
                var repository = _module.Resolve<INotificationRepository>();

                // The user name plus the email of the right tenant finds the user.
                Assert.Equal("李", ((User)await repository.GetUserAsync("li", 9052, "li@x.example")).UserChName);
                // The display name also matches, and passing false makes the third argument match
                // the phone.
                Assert.Equal(9052, (await repository.GetUserAsync("李", 9052, "555", false)).TenantId);
                // With the default flag, the third argument is matched as an email, so a phone
                // number finds nothing.
                Assert.Null(await repository.GetUserAsync("li", 9052, "555"));
                // This is the email of tenant 9053's user, so it finds nothing in 9052.
                Assert.Null(await repository.GetUserAsync("li", 9052, "li3@x.example"));
                // The name alone finds 9052's user, not 9053's.
                Assert.Equal("li@x.example", (await repository.GetUserAsync("李", 9052)).EmailAddress);
                Assert.Null(await repository.GetUserAsync("wang", 9052));
            }
        }

        [Fact]
        public async Task NotificationSubjects_AreReadForEveryTenantAndTheHost()
        {
            _module.Sql("DELETE FROM `MGF_NotificationSubject` WHERE `BusinessBillNumber` LIKE 'Test%'");
            _module.Sql("INSERT INTO `MGF_NotificationSubject` (`TenantId`, `BusinessBillNumber`, `Subject`) " +
                "VALUES (9055, 'TestBill', 'tenant'), (NULL, 'TestBill', 'host'), (9056, 'TestOther', 'other')");
            using (_module.Session.Use(9055, null))
            using (_module.UnitOfWork.Begin())
            {
                var repository = _module.Resolve<INotificationSubjectDapperRepository>();

                // Under tenant 9055, GetAllAsync still returns the host row and 9056's row.
                // Results are sorted before comparing, because no order is requested.
                var all = (await repository.GetAllAsync()).Where(s => s.BusinessBillNumber.StartsWith("Test")).ToList();
                Assert.Equal(new[] { "host", "other", "tenant" }, all.Select(s => s.Subject).OrderBy(s => s));
                // The host and tenant rows share the type TestBill; 9056's row has another type.
                var byType = await repository.GetNotificationSubjectByBillTypeAsync("TestBill");
                Assert.Equal(new[] { "host", "tenant" }, byType.Select(s => s.Subject).OrderBy(s => s));
                Assert.Equal("host", Assert.Single(await repository.GetAllAsync(s => s.TenantId == null && s.BusinessBillNumber == "TestBill")).Subject);
                Assert.Equal("other", (await repository.GetAsync(all.Single(s => s.TenantId == 9056).Id)).Subject);
            }
        }
    }
}
