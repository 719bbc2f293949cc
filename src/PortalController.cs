/*
 * Shows a portal's warp particle effects while an object tagged Player is inside its trigger and
 * hides them once it leaves. The portal's position and type come from serialized level data.
 * StartLevel uses the warp-in pair of systems and EndLevel the warp-out pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PortalController : MonoBehaviour, IDeserializable
{
    public PortalType type = PortalType.StartLevel;

    public ParticleSystem warpInGlow;

    public ParticleSystem warpInParticles;

    public ParticleSystem warpOutGlow;

    public ParticleSystem warpOutParticles;

    // Start is called before the first frame update
    void Start() { }

    // Update is called once per frame
    void Update() { }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            ShowWarpParticles(true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            ShowWarpParticles(false);
        }
    }

    private void ShowWarpParticles(bool show)
    {
        if (show)
        {
            if (type == PortalType.StartLevel)
            {
                warpInParticles.gameObject.SetActive(true);
                warpInGlow.gameObject.SetActive(true);
                // Simulate fast-forwards each system by the given seconds before Play, so the glow
                // and particles appear already in full flow instead of building up from nothing.
                warpInGlow.Simulate(10.0f);
                warpInParticles.Simulate(4.0f);
                warpInGlow.Play();
                warpInParticles.Play();
            }
            else if (type == PortalType.EndLevel)
            {
                warpOutGlow.gameObject.SetActive(true);
                warpOutParticles.gameObject.SetActive(true);
                warpOutGlow.Simulate(10.0f);
                warpOutParticles.Simulate(4.0f);
                warpOutGlow.Play();
                warpOutParticles.Play();
            }
        }
        else
        {
            if (type == PortalType.StartLevel)
            {
                warpInGlow.gameObject.SetActive(false);
                warpInParticles.gameObject.SetActive(false);
            }
            else
            {
                // Any type other than StartLevel hides the warp-out pair, although showing handles
                // only EndLevel.
                warpOutGlow.gameObject.SetActive(false);
                warpOutParticles.gameObject.SetActive(false);
            }
        }
    }

    public void Deserialize(List<object> serializedData)
    {
        List<object> position = serializedData[2] as List<object>;
        int x = Convert.ToInt32(position[1]);
        int y = Convert.ToInt32(position[2]);
        this.transform.position = new Vector3(x / 50.0f, y / 50.0f, 0);

        // Element 2 holds the position, with each axis divided by 50; element 3 holds the type
        // list, whose index 1 is cast straight to PortalType.
        List<object> typeData = serializedData[3] as List<object>;
        this.type = (PortalType)Convert.ToInt32(typeData[1]);
    }
}
