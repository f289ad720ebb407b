/*
 * Root object that JsonUtility reads from the partitures JSON.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Piano
{
    [System.Serializable]
    public class SongsHolder
    {
        public List<Song> songs;
    }
}
