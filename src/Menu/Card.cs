/*
 * Serializable data for one reward card: id, level name, image and sound.
 */
using UnityEngine;
using System;

namespace Menu
{
    [System.Serializable]
    public class Card
    {
        public int id;
        public string level;
        public Sprite image;
        public AudioClip sound;
    }
}
