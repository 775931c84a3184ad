using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GenericServer;
using UnityEngine;
using Xunit;

public class LoginTests : IDisposable {

        GameServer server = GameServer.Start(0);
        string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioLoginTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() {
                server.Stop();
        }

        // ---- the client, started as the player starts it, with the scenes holding their objects ----

        void Start(string scene) {
                Host.Reset();
                Application.persistentDataPath = dataFolder;
                if (!File.Exists(Path.Combine(Host.ResourcesFolder, "cards.xml"))) { // TEMP until the card base ships
                        Host.ResourcesFolder = Path.Combine(dataFolder, "Resources");
                        Directory.CreateDirectory(Host.ResourcesFolder);
                        File.WriteAllText(Path.Combine(Host.ResourcesFolder, "cards.xml"), "<cards></cards>");
                }
                Host.Scenes = Enum.GetNames(typeof(STATES)).Where(n => n != "Null").ToList();
                Host.SceneBuilder = BuildScene;
                foreach (var f in new[] { "_instance", "changingState", "currentStateObject", "stateForOnExit" })
                        typeof(StateMachine).GetField(f, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null is object ? Default(typeof(StateMachine).GetField(f, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).FieldType) : null);
                StateMachine.currentState = STATES.Null;
                ((System.Collections.IList)typeof(StateMachine).GetField("previousStates", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
                typeof(SaveManager).GetField("loggedOut", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
                ConnectionManager.ResetSession();
                ConnectionManager.ServerURL = server.URL;
                MainSupport.facebook_id = null;
                MainSupport.canMakePayments = false;
                MessageCreator.autoReloginCount = 0;
                FacebookSignIn.UserId = null;
                FacebookSignIn.Email = null;
                Application.LoadLevel(scene);
                Host.RunFrames(2);
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        static void Set(object target, string field, object value) {
                target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static T Child<T>(GameObject parent, string name) where T : Component {
                GameObject go = new GameObject(name);
                go.transform.parent = parent.transform;
                return go.AddComponent<T>();
        }

        static GlobalUIController ui;

        static UIButton Button(GameObject parent, string name, string handler) {
                UIButton b = Child<UIButton>(parent, name);
                b.scriptWithMethodToInvoke = ui;
                b.methodToInvoke = handler;
                return b;
        }

        void BuildScene(string scene) {
                new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<iPadCameraAdjust>();
                PopupPrefab();
                ui = new GameObject("GlobalUIController").AddComponent<GlobalUIController>();
                if (scene == "LoginScreen") {
                        GameObject go = new GameObject("LoginMenu");
                        go.SetActive(false);
                        LoginMenu menu = go.AddComponent<LoginMenu>();
                        go.AddComponent<LoginHandler>();
                        Set(menu, "_textFieldAccountName", Child<UITextField>(go, "AccountName"));
                        Set(menu, "_textFieldPassword", Child<UITextField>(go, "Password"));
                        Button(go, "LoginButton", "buttonLoginLogin");
                        Button(go, "FacebookButton", "buttonLoginFacebook");
                        Button(go, "PlayOfflineButton", "buttonLoginPlayOffline");
                        go.SetActive(true);
                }
                if (scene == "RegisterScreen") {
                        GameObject go = new GameObject("RegisterMenu");
                        go.SetActive(false);
                        RegisterMenu menu = go.AddComponent<RegisterMenu>();
                        go.AddComponent<LoginHandler>();
                        foreach (var f in new[] { "AccountName", "Password", "PasswordVerify", "Email" })
                                Set(menu, "_textField" + f, Child<UITextField>(go, f));
                        foreach (var f in new[] { "Username", "Email", "Password", "PasswordVerify" })
                                Set(menu, "_label" + f, Child<SpriteText>(go, f + "Label"));
                        Set(menu, "_registerButton", Button(go, "RegisterButton", "buttonRegisterRegister"));
                        Set(menu, "_facebookLoginButton", Button(go, "FacebookButton", "buttonRegisterFacebook"));
                        Set(menu, "_cancelButton", Button(go, "CancelButton", "buttonRegisterCancel"));
                        go.SetActive(true);
                }
                new GameObject("StateMachine").AddComponent<StateMachineUnityHook>();
        }

        // The small popup prefab as the project holds it (Resources/Support/SimplePopupSmall).
        static void PopupPrefab() {
                GameObject asset = (GameObject)Resources.Load("Support/SimplePopupSmall");
                if (asset.GetComponent<SimplePopup>() != null) return;
                SimplePopup popup = asset.AddComponent<SimplePopup>();
                popup.ButtonYes = Child<UIButton>(asset, "Yes");
                popup.ButtonYesText = Child<SpriteText>(asset, "YesText");
                popup.ButtonNo = Child<UIButton>(asset, "No");
                popup.ButtonNoText = Child<SpriteText>(asset, "NoText");
                popup.ButtonBG = Child<BgButton>(asset, "BG");
                popup.ButtonBG.gameObject.AddComponent<UIButton>();
                popup.Title = Child<SpriteText>(asset, "Title");
                popup.Message = Child<SpriteText>(asset, "Message");
        }

        // Runs frames while the request is on the wire.
        static bool RunUntil(Func<bool> done) {
                DateTime end = DateTime.UtcNow.AddSeconds(10);
                while (!done() && DateTime.UtcNow < end) {
                        Host.Tick();
                        Thread.Sleep(1);
                }
                return done();
        }

        static void Type(string field, string text) {
                int at = 0;
                GameObject.Find(field).GetComponent<UITextField>().SetInputText(text, ref at);
        }

        static void Tap(string button) {
                GameObject.Find(button).GetComponent<UIButton>().Tap();
        }

        static string PopupMessage() {
                SimplePopup popup = UnityEngine.Object.FindObjectOfType<SimplePopup>();
                return popup == null ? null : popup.Message.Text;
        }

        void Register(string email, string password) {
                server.Reply(MessageSerializer.serialize(new LoginMessage()));
        }

        // ---- jobs ----

        [Fact]
        public void LogInWithEmailAndPasswordReachesTheMainMenu() {
                server.Reply(MessageSerializer.serialize(new RegisterMessage { email = "ann@example.org", password = MessageCreator.HashString("pw1") }));
                Start("LoginScreen");
                Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
                Assert.Equal(STATES.LoginScreen, StateMachine.currentState);

                Type("AccountName", "ann@example.org");
                Type("Password", "pw1");
                Tap("LoginButton");

                Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
                Assert.NotEqual(-1, ConnectionManager.SessionId);
                Assert.True(MainSupport.canMakePayments);
                Assert.Empty(Host.Exceptions);
        }
}
