/*
 * Persistent root behaviour that survives scene loads together with its event and audio systems.
 * It shows the loading view on start and forwards Unity's update, fixed-update and quit callbacks
 * to LogicManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour
 {
     public EventSystem eventSystem;
     public AudioSystem audioSystem;
     
     [RuntimeInitializeOnLoadMethod()]
     static void Initialize()
     {
         var sceneName = SceneManager.GetActiveScene().name;
         if (sceneName == "LoginScene" ){
         }
     }
     
     void Awake()
     {
         // Turns off the default Unity logger, so Debug.Log output from anywhere in the program is
         // suppressed after this point.
         Debug.unityLogger.logEnabled = false;
         DontDestroyOnLoad(gameObject);
         DontDestroyOnLoad(eventSystem);
         DontDestroyOnLoad(audioSystem);
     }

     // Start is called before the first frame update
     void Start()
     {
         Singleton<UIManager>.Instance.ShowLayer<LoadingView>(eUIType.LoadingView);
     }

     // Update is called once per frame
     void Update()
     {
         Singleton<LogicManager>.Instance.OnUpdate();
     }

     private void FixedUpdate()
     {
         Singleton<LogicManager>.Instance.OnFixedUpdate();
     }

     private void OnApplicationQuit()
     {
         Singleton<LogicManager>.Instance.OnApplicationQuit();
     }

     private void OnApplicationPause(bool focus)
     {
         // Unity passes true when the app is paused, so this branch logs the move to the
         // background.
         if (focus)
         {
             Debug.Log("进入后台");
         }else
         {
             Debug.Log("进入前台");
         }
     }

 }
