using UnityEngine;

/// <summary>
/// Makes a light flicker by pulsing its intensity and range and jittering its position along sine
/// waves.
/// </summary>
public class FireGlowBehaviour : MonoBehaviour {

	private Vector3 randomPositionVariance;
	private Vector3 flickerSpeeds;

	public float intensityPulseAmount = 0.05f;
	public float intensityPulseFrequency = 1f;
	public float rangePulseAmount = 0.1f;
	public float rangePulseFrequency = 1.5f;
	public float maximumPositionalVariance = 0.1f;

	void Start () {
	
		randomPositionVariance = new Vector3(Random.Range(-maximumPositionalVariance, maximumPositionalVariance), Random.Range(-maximumPositionalVariance, maximumPositionalVariance), Random.Range(-maximumPositionalVariance, maximumPositionalVariance));
		// Each axis gets its own speed between 0.5 and 2 cycles per second, so the three axes
		// drift out of step.
		flickerSpeeds = new Vector3(Random.Range(0.5f, 2f), Random.Range(0.5f, 2f), Random.Range(0.5f, 2f));

	}
	
	void Update () {

		if(!Convenience.GameIsPaused()) {

			// The Lerp input is the fractional part of time times frequency, so the angle sweeps 0
			// to 2π once per cycle; the sine times deltaTime is added to the current value, so it
			// swings around where it started at any frame rate.
			light.intensity += intensityPulseAmount * (Mathf.Sin(Mathf.Lerp(0f, Mathf.PI * 2f, Time.time * intensityPulseFrequency - Mathf.Floor(Time.time * intensityPulseFrequency))) * 2 * Time.deltaTime);
			light.range += rangePulseAmount * (Mathf.Sin(Mathf.Lerp(0f, Mathf.PI * 2f, Time.time * rangePulseFrequency - Mathf.Floor(Time.time * rangePulseFrequency))) * 2 * Time.deltaTime);

			transform.position += new Vector3(
				randomPositionVariance.x * Mathf.Sin(Mathf.Lerp(0f, Mathf.PI * 2f, Time.time * flickerSpeeds.x - Mathf.Floor(Time.time * flickerSpeeds.x))) * 2 * Time.deltaTime,
				randomPositionVariance.y * Mathf.Sin(Mathf.Lerp(0f, Mathf.PI * 2f, Time.time * flickerSpeeds.y - Mathf.Floor(Time.time * flickerSpeeds.y))) * 2 * Time.deltaTime,
				randomPositionVariance.z * Mathf.Sin(Mathf.Lerp(0f, Mathf.PI * 2f, Time.time * flickerSpeeds.z - Mathf.Floor(Time.time * flickerSpeeds.z))) * 2 * Time.deltaTime);

		}
	}

}
