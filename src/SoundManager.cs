/*
 * Plays a named sound at a position. It spawns a prefab with an AudioSource, picks a random clip
 * from the matching entry, and destroys the object after the clip ends.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;



public class SoundManager : MonoBehaviour
{
    public List<SFXParameters> soundEffects;
    public GameObject soundPrefab;

    [System.Serializable]
    public class SFXParameters
    {
        public string sfxName;
        public AudioClip[] clip;
        public float volume =1f;
        public float reverb=1f;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void PlaySound(string soundID,Vector3 pos)
    {
        GameObject newSoundGo = Instantiate(soundPrefab, pos, Quaternion.identity);
        AudioSource source = newSoundGo.GetComponent<AudioSource>();
        // First throws if no entry has this name. With duplicate names, the first entry wins.
        SFXParameters sfx = soundEffects.Where(x=> x.sfxName == soundID).First();
        // The integer Range excludes its upper bound, so each index from 0 to Length-1 can be
        // picked.
        source.clip = sfx.clip[Random.Range(0,sfx.clip.Length)];
        // The reverb value is used as spatial blend, where 0 is fully 2D and 1 fully 3D.
        source.spatialBlend = sfx.reverb;
        // Multiplies whatever volume the prefab's source already has.
        source.volume *= sfx.volume;
        source.Play();
        // Adds 0.1 seconds of margin past the clip length before the object is removed.
        Destroy(newSoundGo, source.clip.length+0.1f);

    }
}
