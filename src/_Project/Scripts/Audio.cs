/*
 * Inspector-edited asset that pairs one AudioType with a list of clips; AudioLibrary reads these
 * assets to build its lookup tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Project.Scripts
{
    [CreateAssetMenu(fileName = "Audio", menuName = "ScriptableObject/Audio")]
    public class Audio : ScriptableObject
    {
        [field: SerializeField]
        public AudioType Type { get; private set; }
        
        [field: SerializeField] 
        public List<AudioClip> Clips{ get; private set; }
    }
}
