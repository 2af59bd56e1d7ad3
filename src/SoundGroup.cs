// Settings of one sound group: on/off (from the options) and volume.

public class SoundGroup
{
	public bool m_bEnabled = true;
	public float m_fVolume = 1.0f;
}
