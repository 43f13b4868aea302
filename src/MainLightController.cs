/*
 * Fades the intensity of the 2D light on this object toward a target at a fixed rate per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class MainLightController : MonoBehaviour
{
	private static MainLightController instance;
    public static MainLightController Instance
    {
        get
        {
            return instance;
        }
    }
    private Light2D m_Light;
	void Awake()
	{
		m_Light = this.GetComponent<Light2D>();
        instance = this;
	}

    /// <summary>
    /// Stops every coroutine on this component first, so a new fade replaces the one in progress
    /// instead of competing with it.
    /// </summary>
    public void ChangeIntensity(float val,float speed = 1f)
    {
        StopAllCoroutines();
        StartCoroutine(ChangeIntensityCoroutine(val, speed));
    }

    /// <summary>
    /// Moves intensity linearly by speed per second and clamps at the target. Going from 0 to 1 at
    /// speed 2 takes half a second. The fade uses deltaTime, so it makes no progress while
    /// Time.timeScale is 0.
    /// </summary>
    private IEnumerator ChangeIntensityCoroutine(float targetVal,float speed)
    {
        if(targetVal > m_Light.intensity)
        {
            while(m_Light.intensity < targetVal)
            {
                m_Light.intensity += Time.deltaTime * speed;
                if(m_Light.intensity > targetVal)
                {
                    m_Light.intensity = targetVal;
                }
                yield return null;
            }
        }
        else
        {
            while (m_Light.intensity > targetVal)
            {
                m_Light.intensity -= Time.deltaTime * speed;
                if (m_Light.intensity < targetVal)
                {
                    m_Light.intensity = targetVal;
                }
                yield return null;
            }
        }
    }
}
