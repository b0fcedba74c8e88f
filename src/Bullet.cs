/*
 * Moves a fired shell or rocket and resolves what it hits. Start sets its speed and how many hits
 * it survives by bulletType, and FixedUpdate pushes it along its backward axis. OnTriggerEnter
 * damages tanks, or sends an OnBulletHit message to anything else and awards score on bricks. When
 * its hits run out or it touches a wall, it stops, plays its first child's explosion and is
 * destroyed 2 s later. Short-lived point lights flash at firing and at the explosion.
 */
using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour {

    Rigidbody myRigidBody;

    /// <summary>
    /// Any value other than 0 takes the rocket branches in Start, the light setup and FixedUpdate.
    /// </summary>
    public int bulletType;     // 0 = normal, 1 = rocket
    /// <summary>
    /// Team credited with score when this bullet hits bricks.
    /// </summary>
    public int enemyTeam;

    /// <summary>
    /// Hits left before the bullet explodes: 1 for a shell and 2 for a rocket, which keeps flying
    /// after its first non-wall hit.
    /// </summary>
    int collisionCount;
    float speed;
    bool isMoving;
    
    // Use this for initialization
	void Start () {
        // Get attached component
        myRigidBody = GetComponent<Rigidbody>();

        // Initiate variables
        if (bulletType == 0)
        {
            speed = 5f;
            collisionCount = 1;
        }
        else
        {
            // A rocket starts at rest and accelerates in FixedUpdate.
            speed = 0f;
            collisionCount = 2;
        }

        isMoving = true;

        // Start particles and coroutines
        GetComponent<ParticleSystem>().Play();
        StartCoroutine(OnFadeOutFire());
    }

    IEnumerator OnFadeOutFire()
    {
        // Create new light
        GameObject fireLight = new GameObject("FireLight");
        // Starts 0.1 units ahead along the travel direction (travel is -forward) and drifts that
        // way at 1 unit per second while it fades.
        fireLight.transform.position = transform.position - transform.forward * 0.1f;
        Light fireLightPL = fireLight.AddComponent<Light>();
        fireLightPL.type = LightType.Point;
        fireLightPL.renderMode = LightRenderMode.ForceVertex;

        if (bulletType == 0)
        {
            fireLightPL.color = new Color(Random.Range(0.8f, 1f), Random.Range(0.25f, 0.45f), Random.Range(0.05f, 0.2f));
            fireLightPL.intensity = 2.8f;
            fireLightPL.range = 16f;
        }
        else
        {
            fireLightPL.color = new Color(Random.Range(0.6f, 0.8f), Random.Range(0.15f, 0.2f), Random.Range(0.35f, 0.5f));
            fireLightPL.intensity = 3.1f;
            fireLightPL.range = 16f;
        }

        float fireDuration = 0.5f;
        while (fireDuration > 0)
        {
            fireDuration -= Time.deltaTime;
            // Over 0.5 s the intensity drops by about 2.5, so the light is dim but still lit when
            // it is destroyed.
            fireLightPL.intensity -= Time.deltaTime * 5f;
            fireLight.transform.position -= transform.forward * Time.deltaTime;
            yield return null;
        }

        Destroy(fireLight);
    }

    IEnumerator OnFadeOutExplosion()
    {
        // Create new light
        GameObject explosionLight = new GameObject("ExplosionLight");
        explosionLight.transform.position = transform.position;
        Light explosionLightPL = explosionLight.AddComponent<Light>();
        explosionLightPL.type = LightType.Point;
        explosionLightPL.renderMode = LightRenderMode.ForceVertex;

        explosionLightPL.color = new Color(Random.Range(0.9f, 1f), Random.Range(0.25f, 0.45f), Random.Range(0.05f, 0.2f));
        if (bulletType == 0)
            explosionLightPL.range = 24f;
        else
            explosionLightPL.range = 30f;

        explosionLightPL.intensity = 4.5f;

        // Intensity 4.5 falls by 3 per second, reaching about zero at 1.5 s while the colour
        // drifts toward blue. This finishes before OnDestroyDelayed removes the bullet at 2 s, so
        // the coroutine is not cut off with the light still in the scene.
        float explosionDuration = 1.5f;
        while (explosionDuration > 0)
        {
            explosionDuration -= Time.deltaTime;
            explosionLightPL.intensity -= Time.deltaTime * 3f;
            explosionLightPL.color = new Color(explosionLightPL.color.r, explosionLightPL.color.g + Time.deltaTime * 0.05f, explosionLightPL.color.b + Time.deltaTime * 0.4f);
            yield return null;
        }
        Destroy(explosionLight);
    }

    void FixedUpdate()
    {
        if (isMoving)
        {
            if (bulletType == 0)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed time step.
                myRigidBody.position = myRigidBody.position - transform.forward * speed * Time.deltaTime;
            }
            else
            {
                // Speed rises by 40 per second up to a cap of 18, so a rocket reaches top speed
                // after 0.45 s.
                speed = Mathf.Min(speed + 40f * Time.deltaTime, 18f);
                myRigidBody.position = myRigidBody.position - transform.forward * speed * Time.deltaTime;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Hit a player 
        if (other.CompareTag("Player"))
        {
            // Camera shake
            Camera.main.SendMessage("OnHardShake");

            int damage = 0;
            if (bulletType == 0)
                damage = 10;
            else if (bulletType == 1)
            {
                // collisionCount has not been decremented yet at this point: a rocket's first hit
                // deals 20, and its second hit deals 30.
                if (collisionCount == 2)
                    damage = 20;
                else if (collisionCount == 1)
                    damage = 30;
            }
            other.GetComponent<TankController>().OnBulletHit(transform.position, damage);
            other.GetComponent<TankBreaker>().OnBulletHit(transform.position);
        }
        else // Hit anything else
        {
            other.SendMessage("OnBulletHit", transform.position, SendMessageOptions.DontRequireReceiver);
            // If hit bricks
            if (other.CompareTag("Bricks"))
            {
                // Camera shake
                Camera.main.SendMessage("OnSoftShake");

                // A brick hit scores 5 for the enemy team at the brick's position.
                GameplayManager.instance.OnAddScore(enemyTeam, 5, other.transform.position);
                // Play sound effect
                SoundManager.instance.PlayBrickHit(transform.position);
            }
        }

	    // Remove bullet
        collisionCount--;
        // A wall ends the bullet however many hits remain.
        if (collisionCount <= 0 || other.CompareTag("Walls"))
        {
            isMoving = false;
            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<ParticleSystem>().enableEmission = false;
            GetComponent<BoxCollider>().enabled = false;
            myRigidBody.isKinematic = true;
            // Child 0 is the main explosion effect; child 1 is the secondary burst that a rocket
            // plays after its first hit.
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            StartCoroutine(OnFadeOutExplosion());
            StartCoroutine(OnDestroyDelayed(2f));

            // Play explosion sound effect 
            SoundManager.instance.PlayExplosion(transform.position);
        }
        // After a rocket's first non-wall hit, one hit is left and it keeps moving, so this plays
        // the mid-flight burst.
        if (collisionCount == 1 && bulletType == 1 && !other.CompareTag("Walls")) // Another explosion
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(1).GetComponent<ParticleSystem>().Play();
        }
    }

    IEnumerator OnDestroyDelayed(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(gameObject);
    }
}
