/*
 * Each frame, quits the application when Escape goes down; Unity reports Android's Back button as
 * Escape.
 */
using UnityEngine;

public class QuitOnEscapeOrBack : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
