/*
 * Reports scene lifetime to StateMachine. In the loading-screen scene, Awake starts an
 * asynchronous load of the pending level and resets it to Null; in any other scene it reports the
 * load, and OnDestroy reports the unload.
 */
using UnityEngine;

public class StateMachineUnityHook : MonoBehaviour {

        //
        // MONOBEHAVIOUR
        //

        private void OnLevelWasLoaded(int level) {
        }

        private void Awake() {
                if (Application.loadedLevelName == STATES.LoadingScreen.ToString()) {
                        Application.LoadLevelAsync(StateMachine.levelToLoadAsynchronously.ToString());
                        StateMachine.levelToLoadAsynchronously = STATES.Null;
                }
                else {
                        StateMachine.sceneLoaded();
                }
        }

        private void OnDestroy() {
                StateMachine.sceneUnloaded();
        }

}
