/*
 * Tests the customer-facing classes CustRegistrationMaster, RegisterMaster, ReBalancerMaster with
 * its reader GetReBalancerMaster, and SendOtpMaster. The inherited Input builds a one-row table of
 * column/value pairs for each call. Results are checked both in the returned row and in server
 * tables: CustGroup, GroupMember, Registration, RiskApp and Otp. The tests show registration
 * deriving a group code from the name, making the new member head of a new group, and giving back
 * the existing member for a known mobile or email. A failed registration must leave nothing stored
 * and no connection open.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class OnlineCustomerTests : StandInTest
    {
        /// <summary>
        /// Registers through GetMasterRow with a full input table that includes an empty
        /// ReferralCode. The returned row carries the new or reused GroupID and MembID.
        /// </summary>
        private DataRow Register(string name, string mobile, string email) =>
            new CustRegistrationMaster(Lib).GetMasterRow(Input("Name", name, "MobNo", mobile, "Email", email, "Password", "secret", "Pincode", "400001",
                "City", "Mumbai", "StateId", 27, "Pan", "ABCDE1234F", "SourceId", 2, "Salutation", "Mr", "ReferralCode", ""));

        /// <summary>
        /// Finds the stored CustGroup row for the registered GroupID. Single fails the test if that
        /// ID is missing or repeated.
        /// </summary>
        private string GroupCode(DataRow registered) =>
            (string)server.Rows("CustGroup").Single(g => Convert.ToInt32(g["GroupID"]) == Convert.ToInt32(registered["GroupID"]))["GroupCode"];

        [Fact]
        public void ANewCustomerGetsAGroupCodeFromTheLastNameAGroupAndAHeadMember()
        {
            // From "ravi KUMAR" the last word gives the series KUM, and the first group in that
            // series is numbered 001, making KUM001.
            DataRow registered = Register("ravi KUMAR", "9000000001", "ravi@example.com");

            Assert.Equal("KUM001", GroupCode(registered));
            DataRow member = server.Rows("GroupMember").Single();
            Assert.Equal(Convert.ToInt32(registered["MembID"]), Convert.ToInt32(member["MembID"]));
            Assert.Equal(Convert.ToInt32(registered["GroupID"]), Convert.ToInt32(member["GroupID"]));
            // Name parts are stored in title case, so "ravi" becomes Ravi and "KUMAR" becomes
            // Kumar. They are joined as the short name, and the first member is the group head.
            Assert.Equal(new object[] { "Ravi", "Kumar", "Ravi Kumar", true }, new[] { member["FirstName"], member["LastName"], member["ShortName"], member["IsGrouHead"] });
            Assert.Equal("Ravi Kumar", server.Rows("CustGroup").Single()["GroupName"]);
            // Every connection the registration opened must be closed again.
            Assert.Equal(0, server.OpenConnections);
        }

        [Fact]
        public void ARegistrationWhoseMemberCannotBeSavedLeavesNoGroup()
        {
            // This input differs from Register's only in lacking ReferralCode.
            DataTable customer = Input("Name", "Ravi Kumar", "MobNo", "9000000001", "Email", "ravi@example.com", "Password", "secret", "Pincode", "400001",
                "City", "Mumbai", "StateId", 27, "Pan", "ABCDE1234F", "SourceId", 2, "Salutation", "Mr");

            // The ArgumentException must leave neither a group nor a registration behind.
            Assert.Throws<ArgumentException>(() => new CustRegistrationMaster(Lib).GetMasterRow(customer));

            Assert.Empty(server.Rows("CustGroup"));
            Assert.Empty(server.Rows("Registration"));
            Assert.Equal(0, server.OpenConnections);
        }

        [Fact]
        public void TheGroupCodeSeriesCountsUpAndAOneWordNameTakesItsSeriesFromTheFirstName()
        {
            Register("Ravi Kumar", "9000000001", "ravi@example.com");

            // A second Kumar takes the next number in the KUM series, giving KUM002.
            Assert.Equal("KUM002", GroupCode(Register("Anil Kumar", "9000000002", "anil@example.com")));
            // A one-word name uses its only word, so "priya" gives PRI001.
            Assert.Equal("PRI001", GroupCode(Register("priya", "9000000003", "priya@example.com")));
        }

        [Fact]
        public void AKnownMobileOrEmailGivesBackTheExistingMemberAndStoresNothingNew()
        {
            DataRow first = Register("Ravi Kumar", "9000000001", "ravi@example.com");

            // One call matches on the mobile with a new email, the other on the email with a new
            // mobile. Both must return the first registration's IDs and add no rows.
            foreach (DataRow again in new[] { Register("Ravi K", "9000000001", "other@example.com"), Register("R Kumar", "9000000009", "ravi@example.com") })
            {
                Assert.Equal(Convert.ToInt32(first["GroupID"]), Convert.ToInt32(again["GroupID"]));
                Assert.Equal(Convert.ToInt32(first["MembID"]), Convert.ToInt32(again["MembID"]));
            }
            Assert.Single(server.Rows("GroupMember"));
            Assert.Single(server.Rows("CustGroup"));
        }

        [Fact]
        public void SignUpStoresACustomerAndRefusesARegisteredMobileOrEmail()
        {
            IDEMasterDAL signUp = new RegisterMaster(Lib);
            DataRow customer = Input("Name", "Ravi Kumar", "MobNo", "9000000001", "Email", "ravi@example.com", "Password", "secret", "output", false).Rows[0];

            Assert.True(signUp.SaveMaster(customer));
            // The second save keeps the registered email with a new mobile and is refused. The
            // third keeps the registered mobile with a new email and is also refused, so either
            // match blocks sign-up.
            Assert.False(signUp.SaveMaster(Set(customer, "MobNo", "9000000002")));
            Assert.False(signUp.SaveMaster(Set(customer, "MobNo", "9000000001", "Email", "new@example.com")));
            Assert.Single(server.Rows("Registration"));
            Assert.Equal(0, server.OpenConnections);
        }

        [Fact]
        public void ARebalancingRequestIsLoggedAndTheRiskAppetiteReadBackAfterItIsSaved()
        {
            IDEMasterDAL rebalancer = new ReBalancerMaster(Lib);
            IDEMasterDAL data = new GetReBalancerMaster(Lib);
            DataTable request = Input("RequestID", 11, "APIKey", "key", "InputInfo", "{}", "type", "rebalance", "UserID", "u1", "Url", "/rebalance", "GroupID", "3", "MembID", "8", "Creaon", new DateTime(2026, 1, 5));

            // Logging a request returns the stored log row, and the first one gets LogID 1.
            DataRow logged = rebalancer.GetMasterRow(request);
            Assert.Equal(1, Convert.ToInt32(logged["LogID"]));
            Assert.Equal("/rebalance", logged["Url"]);
            // No risk appetite has been saved yet for group 3, member 8, so the reader gives null.
            Assert.Null(data.GetMasterRow(request));

            // Two saves for the same group and member keep a single RiskApp row, and the later
            // value, Aggressive, replaces the earlier one.
            Assert.True(rebalancer.SaveMaster(Input("GroupId", 3, "MembID", 8, "RiskApp", "Moderate").Rows[0]));
            Assert.True(rebalancer.SaveMaster(Input("GroupId", 3, "MembID", 8, "RiskApp", "Aggressive").Rows[0]));

            Assert.Equal("Aggressive", data.GetMasterRow(request)["RiskApp"]);
            Assert.Single(server.Rows("RiskApp"));
        }

        [Fact]
        public void AnOtpIsStoredAndASecondWithThatIDReplacesIt()
        {
            IDEMasterDAL otps = new SendOtpMaster(Lib);

            // ID 0 creates an OTP row. Passing back the returned ID replaces that row's OTP
            // instead of adding a second row.
            DataRow first = otps.GetMasterRow(Input("ID", 0, "OTP", "123456", "MobileNO", "9000000001", "Source", "web"));
            DataRow second = otps.GetMasterRow(Input("ID", first["ID"], "OTP", "654321", "MobileNO", "9000000001", "Source", "web"));

            Assert.Equal("123456", first["OTP"]);
            Assert.Equal(first["ID"], second["ID"]);
            Assert.Equal("654321", Assert.Single(server.Rows("Otp"))["OTP"]);
        }
    }
}
