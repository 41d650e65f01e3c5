using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneResetScript : MonoBehaviour
{
    float holdTimer = 0f;
    float buttonToResetSafetyDelay = 1f; //Seconds

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start() { }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.R))
        {
            holdTimer += Time.deltaTime;

            if (holdTimer >= buttonToResetSafetyDelay)
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }
        else
        {
            holdTimer = 0f;
        }
    }
}
