/*
 * Loads the next build-order scene on Q or via NextScene, or a scene by name via LoadScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AllIn1SpriteShader
{
    public class All1DemoChangeScene : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                NextScene();
            }
        }
        public void NextScene() 
        {
            // Past the last build index it wraps to 0; e.g. with three scenes, active index 2
            // loads index 0.
            if (SceneManager.sceneCountInBuildSettings <= SceneManager.GetActiveScene().buildIndex + 1) 
            {
                SceneManager.LoadScene(0);
            }
            else 
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
            }
        }
        
        public void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
