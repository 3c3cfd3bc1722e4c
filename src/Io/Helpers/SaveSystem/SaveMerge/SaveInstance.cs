/*
 * Component that only holds a Save reference on a GameObject.
 */
using System;
using Io.Helpers.SaveSystem.CloudSave;
using Io.Helpers.SaveSystem.Data;
using UnityEngine;
using Random = System.Random;

namespace Io.Helpers.SaveSystem.SaveMerge
{
    public class SaveInstance : MonoBehaviour
    {
        public Save Saver;
    }
}
