/*
 * Sets global vegetation shader values: translucency color and wave scale once in Start, then
 * every frame a grass wind value whose first three parts swing with a sine of real time.
 */
using UnityEngine;

[System.Serializable]
public class setupAtsMobileVegetationShaders : MonoBehaviour {
	public Color vertexLitTranslucencyColor = new Color(0.73f,0.85f,0.4f,1.0f);
	public float vertexLitWaveScale = 2f;
	public Vector4 wind = new Vector4(0.85f,0.075f,0.4f,0.5f);
	public float grassWindFrequency = 1.5f;

	// Use this for initialization
	public void Start () {
		Shader.SetGlobalColor("_VertexLitTranslucencyColor",vertexLitTranslucencyColor);
		Shader.SetGlobalFloat("_VertexLitWaveScale",vertexLitWaveScale);
	}
	
	// Update is called once per frame
	public void Update () {
		Color tmpWind = wind * Mathf.Sin(Time.realtimeSinceStartup*grassWindFrequency);
		// The sine scales all four parts, so alpha is put back to the unscaled wind.w.
		tmpWind.a = wind.w;
		Shader.SetGlobalColor("_GrassWind",tmpWind);
	}
}
