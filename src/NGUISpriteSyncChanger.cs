using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NGUISpriteSyncChanger : MonoBehaviour
{
    [SerializeField] UISprite _sprite;
    [SerializeField] float _fade_time;
    [SerializeField] List<string> _sprite_names = new List<string>();


    // Use this for initialization
    public void initialize(string sprite_name = "", float fade_time = 0.0f)
    {
        _sprite = GetComponent<UISprite>();
        _fade_time = fade_time;

        // The list is rebuilt from one name, so addSpriteName has to be called after initialize.
        _sprite_names.Clear();
        _sprite_names.Add(sprite_name);

        _sprite.spriteName = _sprite_names[0];
        _sprite.alpha = 1.0f;
    }

    public void addSpriteName(string sprite_name)
    {
        _sprite_names.Add(sprite_name);
    }


    // Update is called once per frame
    void Update()
    {
        if (_sprite == null || !_sprite.enabled)
        {
            return;
        }
        if (_sprite_names.Count <= 1)
        {
            return;
        }

        // A positive value comes back only on the frame a new interval starts; isChanged marks it
        // read, but the mark takes effect at the next Update, so every caller in that frame sees it.
        int idx = SyncTimeManager.instance.isChanged(SyncTimeManager.eTime.Icon_data_update);
        if (idx <= 0)
        {
            return;
        }

        // The interval count picks the sprite, so icons sharing the timer show the same index,
        // e.g. count 5 with 3 names shows index 2.
        int disp_idx = idx % _sprite_names.Count;
        if (_sprite.spriteName == _sprite_names[disp_idx])
        {
            return;
        }

        StartCoroutine(changeSprite(disp_idx));
    }

    IEnumerator changeSprite(int disp_idx)
    {
        float fade_time = _fade_time;
        // Fades out then in over _fade_time each; a zero _fade_time skips both loops and swaps at
        // once.
        while (fade_time > 0.0f)
        {
            fade_time -= Time.deltaTime;
            _sprite.alpha = fade_time / _fade_time;
            yield return 0;
        }

        _sprite.spriteName = _sprite_names[disp_idx];

        fade_time = _fade_time;
        while (fade_time > 0.0f)
        {
            fade_time -= Time.deltaTime;
            _sprite.alpha = 1.0f - (fade_time / _fade_time);
            yield return 0;
        }

        _sprite.alpha = 1.0f;
    }

	public void setColor(Color col)
	{
		_sprite.color = col;
		//なぜかスプライトが戻るため、リセットをかける
		_sprite.enabled = false;
		_sprite.enabled = true;
	}
	
}
