/*
 * Signs in through the portal's login form and checks where each account lands, the messages for a
 * wrong password or an unknown account, the menu each user sees, and logging out. It also covers a
 * copy of the site whose config lists no users, where sign-in is skipped. SignIn is shared with
 * the other portal test classes: it loads the login page first so the posted form carries that
 * page's hidden WebForms fields, then posts the login control's fields.
 */
using System.Collections.Generic;
using Xunit;

namespace BackEnd.Tests.Portal
{
    // The portal served by tests/run.sh (scripts/serve-site.sh portal), with portal/QProtel.config:
    // admin (group Managers) and guest.
    public class PortalTests
    {
        /// <summary>
        /// Returns the client whether or not sign-in worked. A failed sign-in stays on QLogin.aspx
        /// with its message in site.Html, which the failure tests read.
        /// </summary>
        internal static SiteClient SignIn(string account, string password)
        {
            SiteClient site = new SiteClient(Settings.PortalUrl);
            site.Get("QLogin.aspx");
            site.PostBack(new Dictionary<string, string> {
                { "Login1$UserName", account }, { "Login1$Password", password }, { "Login1$LoginButton", "登录" } });
            return site;
        }

        [Fact]
        public void SignInLandsOnTheFirstPageTheUserMaySee()
        {
            using (SiteClient admin = SignIn("admin", "admin123"))
            {
                // Url is the address after redirects: admin lands on the users entry, while guest
                // lands on Default.aspx with no entry.
                Assert.Equal("/Default.aspx?id=users", admin.Url.PathAndQuery);
            }
            using (SiteClient guest = SignIn("guest", "guest123"))
            {
                Assert.Equal("/Default.aspx", guest.Url.PathAndQuery);
            }
        }

        [Fact]
        public void WrongPasswordShowsItsMessage()
        {
            using (SiteClient site = SignIn("admin", "wrong"))
            {
                Assert.Equal("/QLogin.aspx", site.Url.AbsolutePath);
                Assert.Contains("密码错误.", site.Html);
            }
            // The password's case counts.
            using (SiteClient site = SignIn("admin", "ADMIN123"))
            {
                Assert.Equal("/QLogin.aspx", site.Url.AbsolutePath);
                Assert.Contains("密码错误.", site.Html);
            }
        }

        [Fact]
        public void UnknownAccountShowsItsMessage()
        {
            using (SiteClient site = SignIn("nobody", "admin123"))
            {
                Assert.Equal("/QLogin.aspx", site.Url.AbsolutePath);
                Assert.Contains("不存在该帐号.", site.Html);
            }
        }

        [Fact]
        public void WithNoQUsersNodeSignInIsSkipped()
        {
            // The same site served with a QProtel.config that has no QUsers node (tests/run.sh).
            using (SiteClient site = new SiteClient("http://127.0.0.1:" + Settings.Get("PORTAL_NOUSERS_PORT", "8091") + "/"))
            {
                // With no user list, requesting the login page redirects straight into the portal,
                // and no logout link is offered.
                site.Get("QLogin.aspx");
                Assert.Equal("/Default.aspx?id=users", site.Url.PathAndQuery);
                Assert.Contains("用户管理", site.Html);
                Assert.DoesNotContain("QLogout.aspx", site.Html);
            }
        }

        [Fact]
        public void MenuTreeShowsOnlyThePagesTheUserOrGroupMaySee()
        {
            using (SiteClient admin = SignIn("admin", "admin123"))
            {
                Assert.Contains("HI , 管理员", admin.Html);
                Assert.Contains("QLogout.aspx", admin.Html);
                Assert.Contains("用户管理", admin.Html);
                // Each account's menu lacks the other account's page.
                Assert.DoesNotContain("访客须知", admin.Html);
            }
            using (SiteClient guest = SignIn("guest", "guest123"))
            {
                Assert.Contains("HI , 访客", guest.Html);
                Assert.Contains("访客须知", guest.Html);
                Assert.DoesNotContain("用户管理", guest.Html);
            }
        }

        [Fact]
        public void LogoutSignsOut()
        {
            using (SiteClient site = SignIn("guest", "guest123"))
            {
                site.Get("QLogout.aspx");
                Assert.Equal("/QLogin.aspx", site.Url.AbsolutePath);
                // After logout, the cookie no longer admits Default.aspx, and the request is
                // redirected back to the login page.
                site.Get("Default.aspx");
                Assert.Equal("/QLogin.aspx", site.Url.AbsolutePath);
            }
        }
    }
}
