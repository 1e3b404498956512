/*
 * Two mesh renderer glow modes for bolts: square billboard or line.
 */
namespace DigitalRuby.ThunderAndLightning
{
	public enum LightningBoltRenderMode
	{
		MeshRendererSquareBillboardGlow = 0,
		MeshRendererLineGlow = 1
	}
}
