/*
 * End-to-end tests of logging in, registering and managing an account. Each test starts its own
 * GameServer in the process and boots the client against its URL with a fresh temporary data
 * folder. It then drives the screens by typing into named fields and tapping named buttons, and
 * checks the state machine, the session id, popup texts and the server's records. Start clears the
 * client statics that outlive a test before each boot. Account creates users straight on the
 * server, while LogIn goes through the login screen and waits for the main menu.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;

public class LoginTests : IDisposable {

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// server and its own data folder.
        /// </summary>
        GameServer server = GameServer.Start(0);
        /// <summary>
        /// The "N" format gives the GUID as 32 hex digits without dashes, so folders of concurrent
        /// or earlier runs never share a name.
        /// </summary>
        string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioLoginTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() {
                server.Stop();
                // Delete with true removes the folder and everything in it; the Exists check
                // avoids the DirectoryNotFoundException Delete throws for a missing folder.
                if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
        }

        // The player started as it starts (scene 0, Splash), then on to that screen.
        void Start(STATES screen) {
                // These statics keep their values between tests in one process, so a relogin count
                // or a Facebook identity from an earlier test would leak into this one. The
                // Facebook tests set UserId and Email after Start for the button to pick up.
                MessageCreator.autoReloginCount = 0;
                FacebookSignIn.UserId = null;
                FacebookSignIn.Email = null;

                TestSupport.Boot(server.URL, dataFolder);
                // Splash is left through its Default event as on a real start, which brings the
                // remembered-login test to the login screen; any other screen is entered directly.
                if (screen == STATES.Splash) StateMachine.Trigger(SM_EVENTS.Default);
                else StateMachine.ChangeState(screen);
                // The frames let the new screen build its objects before the tests look them up by
                // name.
                Host.RunFrames(2);
        }

        /// <summary>
        /// A missing button makes this throw a NullReferenceException, while the result of Tap is
        /// not checked.
        /// </summary>
        static void Tap(string button) {
                GameObject.Find(button).GetComponent<UIButton>().Tap();
        }

        static string PopupMessage() {
                SimplePopup popup = UnityEngine.Object.FindObjectOfType<SimplePopup>();
                // Null while no popup is up, so RunUntil on a non-null result waits for the first
                // popup.
                return popup == null ? null : popup.Message.Text;
        }

        void Account(string email, string password) {
                // Registered straight on the server, bypassing the client. The password is hashed
                // with the client's own HashString, so a later login that types the plain password
                // matches.
                server.Reply(MessageSerializer.serialize(new RegisterMessage { email = email, password = MessageCreator.HashString(password) }));
                // Marks the starter deck as chosen, so logging in leads to the main menu instead
                // of the deck choice a new account gets.
                server.CollectionOf(email).DefaultDeckChosen = true;
        }

        void LogIn(string account, string password) {
                // Boots the client afresh each time, so a second LogIn in one test starts from a
                // new login screen.
                Start(STATES.LoginScreen);
                Player.Type("AccountName", account);
                Player.Type("Password", password);
                Tap("LoginButton");
                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
        }

        // ---- jobs ----

        [Fact]
        public void LogInWithEmailAndPasswordReachesTheMainMenu() {
                Account("ann@example.org", "pw1");
                // With 700 experience the XP bar must read "700 / 1000 XP" once the main menu
                // shows.
                server.ProgressOf("ann@example.org").Experience = 700;
                Start(STATES.LoginScreen);
                Assert.Empty(Host.Exceptions);
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);

                Player.Type("AccountName", "ann@example.org");
                Player.Type("Password", "pw1");
                Tap("LoginButton");

                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
                // -1 is the session id while nobody is logged in, as the refused-login and logout
                // tests check.
                Assert.NotEqual(-1, ConnectionManager.SessionId);
                Assert.True(MainSupport.canMakePayments);
                // The XP bar shows the account's experience as the server tells it.
                Assert.True(RunUntil(() => GameObject.Find("CurrentXPText") != null && GameObject.Find("CurrentXPText").GetComponent<SpriteText>().Text == "700 / 1000 XP"));
                Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void RegisterAnAccountAndReachTheMainMenu() {
                Start(STATES.RegisterScreen);
                Player.Type("AccountName", "Bob");
                Player.Type("Email", "bob@example.org");
                Player.Type("Password", "pw2");
                Player.Type("PasswordVerify", "pw2");
                // The register button must be enabled once all four fields are filled with
                // matching passwords, since Tap does not report a refused tap.
                Assert.True(GameObject.Find("RegisterButton").GetComponent<UIButton>().controlIsEnabled);
                Tap("RegisterButton");

                // A new account chooses its starter deck first.
                Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<DefaultDeckSelection>() != null));
                Host.RunFrames(2);
                Assert.True(Player.Press("ChooseDeckButton"));
                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
                Assert.Empty(Host.Exceptions);
                Assert.Equal("Bob", SaveManager.GetLoginAccountName());
                // The account answers to its name and its e-mail.
                Assert.IsType<LoginReply>(server.Reply(MessageSerializer.serialize(new LoginMessage { email = "Bob", password = MessageCreator.HashString("pw2") })));
        }

        [Fact]
        public void WrongPasswordAndEmptyFieldAreRefusedWithTheServersMessage() {
                Account("ann@example.org", "pw1");
                Start(STATES.LoginScreen);
                Player.Type("AccountName", "ann@example.org");
                Player.Type("Password", "nope");
                Tap("LoginButton");
                Assert.True(RunUntil(() => PopupMessage() != null));
                Assert.Equal(GameServer.WrongLoginError, PopupMessage());
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
                Assert.Equal(-1, ConnectionManager.SessionId);

                // Start clears the account field; only the password is typed, so the empty name
                // reaches the server and draws the same wrong-login message.
                Start(STATES.LoginScreen);
                Player.Type("Password", "pw1");
                Tap("LoginButton");
                Assert.True(RunUntil(() => PopupMessage() != null));
                Assert.Equal(GameServer.WrongLoginError, PopupMessage());
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
                Assert.False(MainSupport.canMakePayments);
        }

        [Fact]
        public void OldClientAndBannedAccountAreRefused() {
                Account("ann@example.org", "pw1");
                // A minimum far above the client's version makes the server refuse on the version
                // before it checks anything else.
                server.MinClientVersion = "99.0.0";
                Start(STATES.LoginScreen);
                Player.Type("AccountName", "ann@example.org");
                Player.Type("Password", "pw1");
                Tap("LoginButton");
                Assert.True(RunUntil(() => PopupMessage() != null));
                Assert.Equal("Client not up-to-date", PopupMessage());

                // Setting the minimum back to the client's own version lets the second login get
                // past the version check, so the ban is what refuses it.
                server.MinClientVersion = VersionNumber.VERSION_NUMBER;
                server.Ban("ann@example.org", new DateTime(2031, 3, 7));
                Start(STATES.LoginScreen);
                Player.Type("AccountName", "ann@example.org");
                Player.Type("Password", "pw1");
                Tap("LoginButton");
                Assert.True(RunUntil(() => PopupMessage() != null));
                // The popup shows the ban date appended with no separator or zero padding: 7 March
                // 2031 gives "2031-3-7".
                Assert.Equal("Account is banned!2031-3-7", PopupMessage());
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
                Assert.False(MainSupport.canMakePayments);
        }

        [Fact]
        public void RememberedLoginLogsInByItselfOnTheNextStart() {
                Account("ann@example.org", "pw1");
                LogIn("ann@example.org", "pw1");

                // The second boot uses the same data folder, so the login saved by the first LogIn
                // is read back: the field is filled in and the client logs in by itself.
                Start(STATES.Splash);
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
                Assert.Equal("ann@example.org", GameObject.Find("AccountName").GetComponent<UITextField>().Text);
                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
                Assert.NotEqual(-1, ConnectionManager.SessionId);
        }

        [Fact]
        public void FacebookRegisterAndLogInThroughTheSignIn() {
                Start(STATES.RegisterScreen);
                // The Facebook button reads these values; after registering, the server must hold
                // the sign-in's user id as the account's Facebook id.
                FacebookSignIn.UserId = "fb-42";
                FacebookSignIn.Email = "fb@example.org";
                Tap("FacebookButton");
                // A new account chooses its starter deck first.
                Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<DefaultDeckSelection>() != null));
                Host.RunFrames(2);
                Assert.True(Player.Press("ChooseDeckButton"));
                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
                Assert.Equal("fb-42", server.FacebookIdOf("fb@example.org"));

                Start(STATES.LoginScreen);
                // Only the user id is set for the second sign-in, since Start cleared the e-mail,
                // so logging in goes by the Facebook id alone.
                FacebookSignIn.UserId = "fb-42";
                Tap("FacebookButton");
                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
                Assert.Equal("fb-42", MainSupport.facebook_id);
                Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SetAndRemoveTheFacebookId() {
                Account("ann@example.org", "pw1");
                LogIn("ann@example.org", "pw1");
                // "none" marks a callback that has not run yet, since success reports a null
                // error.
                string result = "none";
                MessageCreator._SetFacebookId(e => result = e, "fb-7", null);
                Assert.True(RunUntil(() => result != "none"));
                Assert.Null(result);
                Assert.Equal("fb-7", server.FacebookIdOf("ann@example.org"));

                result = "none";
                MessageCreator._RemoveFacebookId(e => result = e);
                Assert.True(RunUntil(() => result != "none"));
                Assert.Null(result);
                Assert.Null(server.FacebookIdOf("ann@example.org"));
        }

        [Fact]
        public void LostSessionLogsInAgainAndTheRequestGoesThrough() {
                Account("ann@example.org", "pw1");
                LogIn("ann@example.org", "pw1");
                int before = ConnectionManager.SessionId;
                // With the session expired, the next request must log in again by itself and then
                // go through with a new session id, staying on the main menu.
                server.ExpireSessions();

                int userId = 0;
                string error = "none";
                MessageCreator._GetUserID((e, id) => { error = e; userId = id; });
                Assert.True(RunUntil(() => error != "none"));
                Assert.Null(error);
                // Ann is the first account on this fresh server, so her user id is 1.
                Assert.Equal(1, userId);
                Assert.NotEqual(before, ConnectionManager.SessionId);
                Assert.Equal(STATES.MainMenu, StateMachine.currentState);
        }

        [Fact]
        public void UnreachableServerEndsInConnectionFailedAfterTheRetries() {
                Start(STATES.LoginScreen);
                // Stopped after the boot, so the login request is tried against a server that no
                // longer answers until the retries run out.
                server.Stop();
                Player.Type("AccountName", "ann@example.org");
                Player.Type("Password", "pw1");
                Tap("LoginButton");
                Assert.True(RunUntil(() => PopupMessage() != null));
                Assert.Equal(ConnectionManager.ConnectionFailedError, PopupMessage());
                // After the failure the buffer is empty: the failed request was not kept waiting.
                Assert.True(ConnectionManager.isEmptyBuffer());
        }

        [Fact]
        public void RequestsWaitForTheLoginWhichGoesFirst() {
                Account("ann@example.org", "pw1");
                Start(STATES.LoginScreen);
                int userId = 0;
                // Asked before anyone is logged in: twenty frames later the request still sits in
                // the buffer and its callback has not run.
                MessageCreator._GetUserID((e, id) => userId = id);
                Host.RunFrames(20);
                Assert.False(ConnectionManager.isEmptyBuffer());
                Assert.Equal(0, userId);

                Player.Type("AccountName", "ann@example.org");
                Player.Type("Password", "pw1");
                Tap("LoginButton");
                // The login goes first; the waiting request then goes through and the buffer
                // empties.
                Assert.True(RunUntil(() => userId != 0 && ConnectionManager.isEmptyBuffer()));
                Assert.Equal(1, userId);
        }

        [Fact]
        public void AccountManagementChangesTheNameAndThePassword() {
                Account("ann@example.org", "pw1");
                LogIn("ann@example.org", "pw1");
                Host.RunFrames(2);
                Assert.True(Player.Press("AccountManagementButton"));
                Host.RunFrames(2);
                Assert.Equal(STATES.AccountManagement, StateMachine.currentState);
                // The account management screen uses the same field and button names as the
                // register screen.
                Player.Type("AccountName", "Annie");
                Player.Type("Password", "pw3");
                Player.Type("PasswordVerify", "pw3");
                Tap("RegisterButton");
                // Remembered under the new name; the next login takes the new password.
                Assert.True(RunUntil(() => SaveManager.GetLoginAccountName() == "Annie"));

                // The renamed account must log in with its new name and new password.
                LogIn("Annie", "pw3");
                Host.RunFrames(2);
                Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void LogOutFromTheMainMenuBackToTheLoginScreen() {
                Account("ann@example.org", "pw1");
                LogIn("ann@example.org", "pw1");
                Host.RunFrames(2);
                Assert.Empty(Host.Exceptions);

                Player.Press("buttonPressedBack");
                Host.RunFrames(50);
                // ButtonYes exists only once the logout popup is up, so a true result shows that
                // the back press opened it.
                Assert.True(Player.Press("ButtonYes"));
                Host.RunFrames(5);

                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
                Assert.Equal(-1, ConnectionManager.SessionId);
                // Logged out: the remembered login is filled in but not sent.
                Assert.Equal("ann@example.org", GameObject.Find("AccountName").GetComponent<UITextField>().Text);
                // Twenty more frames show that, after a logout, the remembered login is not sent
                // by itself.
                Host.RunFrames(20);
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
                Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void OfflineModeOpensTheMainMenuWithShopAndDecksClosed() {
                Start(STATES.LoginScreen);
                Tap("PlayOfflineButton");
                Host.RunFrames(5);

                Assert.Equal(STATES.MainMenu, StateMachine.currentState);
                Assert.Equal(-1, ConnectionManager.SessionId);
                // Offline, the shop and the deck manager are disabled while play stays open.
                Assert.False(GameObject.Find("ShopButton").GetComponent<UIButton>().controlIsEnabled);
                Assert.False(GameObject.Find("DeckManagerButton").GetComponent<UIButton>().controlIsEnabled);
                Assert.True(GameObject.Find("PlayButton").GetComponent<UIButton>().controlIsEnabled);
                // No request leaves while offline.
                int userId = 0;
                MessageCreator._GetUserID((e, id) => userId = id);
                Host.RunFrames(20);
                // The request is queued but not sent while offline, so the buffer still holds it.
                Assert.False(ConnectionManager.isEmptyBuffer());
                Assert.Empty(Host.Exceptions);
        }
}
