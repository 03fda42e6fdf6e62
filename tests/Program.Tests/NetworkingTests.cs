/*
 * Calls Networking.Api directly against a ServerFixture, with no scene. The tests check the login
 * results and the tokens and profile stored in RuntimeData, and that authorized requests carry the
 * token, with 401 when nobody is logged in. They also check how a failed status fills ErrorCode,
 * ErrorMessage and Data, and that membership follows the server.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Networking;
using Networking.v1_0;
using Xunit;

namespace Program.Tests
{
    /// <summary>The client's networking rules, through Networking.Api as the screens call it, against the stand-in server.</summary>
    public class NetworkingTests
    {
        /// <summary>
        /// The 30 s timeout ends the test if a request never completes.
        /// </summary>
        [Fact(Timeout = 30000)]
        public async Task AWrongPasswordGivesTheServersMessageAndARightOneStoresTokensAndProfile()
        {
            using var server = new ServerFixture();

            var (failed, message) = await Api.Auth.Login(new PostLoginRequest.PostObject { Email = "rider@example.com", Password = "wrong" });
            // A wrong password is not thrown: the first value is false, the second holds the
            // server's message, and no user is stored.
            Assert.False(failed);
            Assert.Equal("メールアドレスまたはパスワードが正しくありません", message);
            Assert.Null(RuntimeData.user);

            var (ok, none) = await Api.Auth.Login(new PostLoginRequest.PostObject { Email = "rider@example.com", Password = "password1" });
            Assert.True(ok);
            Assert.Null(none);
            Assert.False(string.IsNullOrEmpty(RuntimeData.user.AccessToken));
            Assert.False(string.IsNullOrEmpty(RuntimeData.user.RefreshToken));
            Assert.Equal(1, RuntimeData.user.info.userId);
            Assert.Equal("たろう", RuntimeData.user.info.nickname);
            Assert.Equal(new[] { 1, 2 }, RuntimeData.user.info.garage.bicycleId);
            Assert.False(RuntimeData.isPremium);
        }

        [Fact(Timeout = 30000)]
        public async Task ARequestMarkedIsAuthorizeCarriesTheToken()
        {
            using var server = new ServerFixture();
            var codes = new List<long>();
            // The handler and the final check both lock the list, so an add and the read never
            // overlap.
            void Listen(long code) { lock (codes) codes.Add(code); }
            HttpClient.OnCompleted += Listen;
            try
            {
                // Nobody logged in: the header goes out empty and the server answers 401.
                var anonymous = Api.CreateRequest<GetUserInfoRequest>();
                await anonymous.Send();
                Assert.Equal(401, anonymous.ErrorCode);

                // Logged in: the purchase is made as this user, and the next profile shows it.
                await server.Login();
                var (bought, _) = await Api.Customize.BuyBicycle(new PutBuyBicycleRequest.PutObject { Id = 3 });
                Assert.True(bought);
                Assert.True(await Api.User.GetUserInfo());
                Assert.Contains(3, RuntimeData.user.info.garage.bicycleId);
                // From 3000 points, bicycle 3 costs 800, so the refreshed profile shows 2200.
                Assert.Equal(3000 - 800, RuntimeData.user.info.point);
            }
            finally { HttpClient.OnCompleted -= Listen; }
            // The first completed request is the anonymous profile call, so its code is 401.
            lock (codes) Assert.Equal(401, codes[0]);
        }

        [Fact(Timeout = 30000)]
        public async Task AFailedStatusGivesErrorMessage()
        {
            using var server = new ServerFixture();
            await server.Login("hanako@example.com", "password2");

            var missing = Api.CreateRequest<GetCourseFromIdRequest>();
            // Appending 999 to the path asks for a course id the server does not have.
            missing.Path += "999";
            await missing.Send();
            Assert.Equal(404, missing.ErrorCode);
            Assert.Equal("HTTP/1.1 404 Not Found", missing.ErrorMessage);
            Assert.Contains("\"statusCode\":404", missing.Data);
            // On failure the raw body stays in Data, and nothing is parsed into ResponseData.
            Assert.Null(missing.ResponseData);

            // A 403 carries the message that the store shows: 100 points do not buy an 800-point bicycle.
            var (bought, message) = await Api.Customize.BuyBicycle(new PutBuyBicycleRequest.PutObject { Id = 3 });
            Assert.False(bought);
            Assert.StartsWith("ポイントが不足しています", message);
        }

        [Fact(Timeout = 30000)]
        public async Task NobodyIsAMemberUnlessTheTestSaysSo()
        {
            using var server = new ServerFixture();
            await server.Login();
            Assert.False(RuntimeData.isPremium);

            // Membership comes from the profile, so it changes only after GetUserInfo fetches it
            // again.
            server.Server.SetMember("rider@example.com", true);
            Assert.True(await Api.User.GetUserInfo());
            Assert.True(RuntimeData.isPremium);
        }
    }
}
