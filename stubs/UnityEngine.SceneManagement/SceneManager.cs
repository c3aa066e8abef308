// Stand-in for Unity's SceneManager: a scene is built by what the host registered in Engine.scenes.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// At the end of the frame the current scene's objects are gone and the scene is built. A
        /// name that nothing builds is reported and the current scene stays.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.scenes.ContainsKey(sceneName))
            {
                Debug.Log("scene: " + sceneName);
                Engine.sceneToLoad = sceneName;
            }
            else
            {
                Debug.Log("scene: " + sceneName + " is not in this build");
                Engine.missingScene = sceneName;
            }
        }
    }
}
