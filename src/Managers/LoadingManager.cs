/*
 * Shows the loading panel, then starts loading the named scene in the background. Instance is
 * found lazily with FindObjectOfType.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Managers
{
    public class LoadingManager : MonoBehaviour
    {
        public static LoadingManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<LoadingManager>();
                }

                return instance;
            }
        }

        [SerializeField] private GameObject loadingPanel;

        private static LoadingManager instance;

        public void LoadSceneAsync(string sceneName)
        {
            loadingPanel.SetActive(true);
            // The returned operation is not kept, so nothing here tracks loading progress.
            SceneManager.LoadSceneAsync(sceneName);
        }
    }
}
