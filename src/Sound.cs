using UnityEngine;

/// <summary>
/// One playing clip, named after its SND value. A looped play counts as music (Config.MUSIC), any
/// other as an effect (Config.SOUND); a switched-off kind plays nothing and returns null.
/// </summary>
public class Sound : MonoBehaviour
{
	const float EFFECT_TIME = 1.0f;

	private AudioSource m_Source;
	private SOUND_STAGE m_State = SOUND_STAGE.NONE;

	public static Sound Play(SND snd)
	{
		return Play(snd, false);
	}

	public static Sound Play(SND snd, bool loop)
	{
		SOUND_TYPE type = loop ? SOUND_TYPE.BGM : SOUND_TYPE.EFFECT;
		int on = (type == SOUND_TYPE.BGM) ? Config.GetPtr().MUSIC : Config.GetPtr().SOUND;
		if (on == 0)
			return null;

		GameObject obj = new GameObject(snd.ToString());
		Sound sound = obj.AddComponent<Sound>();
		sound.m_Source = obj.AddComponent<AudioSource>();
		sound.m_Source.clip = AudioClip.Create(snd.ToString(), 1, 1, 44100, false);
		sound.m_Source.loop = loop;
		sound.m_Source.Play();
		sound.m_State = SOUND_STAGE.PLAY;
		// An effect ends by itself; music plays until it is stopped.
		if (!loop)
			Destroy(obj, EFFECT_TIME);
		return sound;
	}

	public void Stop()
	{
		m_Source.Stop();
		m_State = SOUND_STAGE.STOP;
		Destroy(gameObject);
	}

	public void Pause()
	{
		if (m_State != SOUND_STAGE.PLAY)
			return;
		m_Source.Pause();
		m_State = SOUND_STAGE.PAUSE;
	}

	public void Resume()
	{
		if (m_State != SOUND_STAGE.PAUSE)
			return;
		m_Source.UnPause();
		m_State = SOUND_STAGE.PLAY;
	}

	public void Speed(float speed)
	{
		m_Source.pitch = speed;
	}
}
