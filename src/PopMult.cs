/*
 * Floats a popup upward in three timed phases, then destroys it.
 */
using System.Collections;
using UnityEngine;

public class PopMult : MonoBehaviour
{
    public void Init(float scale = 1)
    {
        gameObject.transform.localScale = new Vector3(scale, scale, scale);
        StartCoroutine(ShowCoroutine());
    }

    private IEnumerator ShowCoroutine()
    {
        float startTime = Time.time;
        float processTime = 0.4f;
        float deltaTime = 0.0f;
        float speed = 0.05f;
        
        // Each phase moves a fixed step per frame, not per second, so the distance depends on
        // frame rate: 0.05 units for 0.4 s, 0.02 for 0.5 s, then 0.05 for 0.4 s. Elapsed time
        // comes from Time.time, so a phase ends on the first frame at or past its length.
        while(deltaTime < processTime)
        {
            float ratio = deltaTime / processTime;
            transform.Translate(Vector3.up * speed);
            yield return null;
            deltaTime = Time.time - startTime;
        }
        startTime = Time.time;
        processTime = 0.5f;
        deltaTime = 0.0f;
        speed = 0.02f;
        
        while(deltaTime < processTime)
        {
            transform.Translate(Vector3.up * speed);
            yield return null;
            deltaTime = Time.time - startTime;
        }

        startTime = Time.time;
        processTime = 0.4f;
        deltaTime = 0.0f;
        speed = 0.05f;

        while(deltaTime < processTime)
        {
            float ratio = deltaTime / processTime;
            transform.Translate(Vector3.up * speed);
            yield return null;
            deltaTime = Time.time - startTime;
        }
        Destroy(gameObject);
    }
}
