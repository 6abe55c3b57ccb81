// Placeholder for the parallax mapping shader: the stand-in renderer draws nothing.
float4x4 world;
float4x4 worldViewProj;
float4 ambientColor;
float4 diffuseColor;
texture diffuseTexture;

technique ParallaxMapping
{
	pass P0
	{
	}
}
