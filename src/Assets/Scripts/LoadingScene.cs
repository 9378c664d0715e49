/*
 * After a short pause, this coroutine frees unused assets and then loads the scene named by the
 * static type value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    /// <summary>
    /// Set this before this scene starts.
    /// </summary>
    public static ESceneType type;
    public enum ESceneType
    {
        Main, Game
    }

	// Use this for initialization
	IEnumerator Start ()
    {
        yield return new WaitForSeconds(0.25f);

        System.GC.Collect();
        AsyncOperation unload = Resources.UnloadUnusedAssets();
        while (!unload.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // type.ToString() yields "Main" or "Game", which is used directly as the scene name.
        AsyncOperation loading = SceneManager.LoadSceneAsync(type.ToString());

        while (!loading.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
