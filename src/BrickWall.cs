/*
 * Destructible brick block. The first bullet hit reports the brick's number to GameplayManager and
 * spawns a BrickDebris prefab whose pieces are blown outward. It then disables its own renderer,
 * collider and first child, and later shrinks and removes the debris. OnHide and OnShow toggle the
 * same parts without debris or a report, and OnShow makes the brick hittable again.
 */
using UnityEngine;
using System.Collections;

public class BrickWall : MonoBehaviour {

    bool isBrickDestroyed;
    int ID;
    
    // Use this for initialization
    void Start () {
        isBrickDestroyed = false;
        // Object names must be six characters followed by an integer, e.g. "Bricks12" gives ID 12;
        // any other form makes int.Parse throw.
        ID = int.Parse(gameObject.name.Substring(6)); // Remove the "Bricks" header and convert the number to integer
	}

    public void OnHide()
    {
        if (!isBrickDestroyed)
        {
            isBrickDestroyed = true;
            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<BoxCollider>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void OnShow()
    {
        isBrickDestroyed = false;
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<BoxCollider>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// Reached by name through the message Bullet sends to whatever it hits; the flag makes further
    /// hits on a broken brick do nothing.
    /// </summary>
    void OnBulletHit()
    {
        if (!isBrickDestroyed)
        {
            isBrickDestroyed = true;

            // Trigger brick destroyed function
            GameplayManager.instance.OnBrickDestroyed(ID);

            // Instantiate debrises
            GameObject debrisObject = (GameObject)Instantiate(Resources.Load("BrickDebris", typeof(GameObject)));
            debrisObject.transform.position = new Vector3(transform.position.x, 0.14f, transform.position.z);

            // Random debris projecting velocity
            for (int i = 0; i < debrisObject.transform.childCount; i++)
            {
                GameObject singleDebris = debrisObject.transform.GetChild(i).gameObject;
                // Each piece gets a force of 200 to 250 from a point jittered up to 0.5 units
                // around the brick, with radius 2 and upward modifier 2, plus a random spin, so no
                // two pieces fly alike.
                singleDebris.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(200f, 250f), transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 0f, Random.Range(-0.5f, 0.5f)), 2f, 2f);
                singleDebris.GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(-30f, 30f), Random.Range(-15f, 15f), Random.Range(-30f, 30f)));
            }

            // Disabling old components
            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<BoxCollider>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(false);

            // Start coroutine
            StartCoroutine(OnFadeOut(debrisObject));
        }
    }

    // Fade out debris
    IEnumerator OnFadeOut(GameObject debrisObject)
    {
        yield return new WaitForSeconds(5f);
        // After resting 5 s the pieces shrink over 0.5 s: scale is twice the time left, so 0.5 s
        // left is full size and 0.25 s left is half.
        float loopingTime = 0.5f;
        while (loopingTime > 0f)
        {
            loopingTime -= Time.deltaTime;

            for (int i = 0; i < debrisObject.transform.childCount; i++)
                debrisObject.transform.GetChild(i).transform.localScale = new Vector3(loopingTime * 2f, loopingTime * 2f, loopingTime * 2f);
            yield return null;
        }
        Destroy(debrisObject); 
    }
}
