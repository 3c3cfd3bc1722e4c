/*
 * Turns a Save into the bytes stored on disk: JsonUtility JSON, then Encriptor.Encrypt. A failure
 * at either stage is logged, sets success to false and returns null, so callers must check the
 * flag before writing.
 */
using System;
using Io.Helpers.Encription;
using Io.Helpers.SaveSystem.Data;
using UnityEngine;

namespace Io.Helpers.SaveSystem
{
    public class SaveSerializer
    {
        public static byte[] GetSerizalizedSave(Save save, out bool success)
        {
            success = true;


            //Convers to JSON
            string json;
            try
            {
                json = JsonUtility.ToJson(save);
            }
            catch (Exception e)
            {
                success = false;
                Debug.LogException(new Exception("Connot convert save to json!", e));
                return null;
            }

            //Encryption
            try
            {
                return Encriptor.Encrypt(json);
            }
            catch (Exception e)
            {
                success = false;
                Debug.LogException(new Exception("Connot encrypt save!", e));
                return null;
            }
        }
    }
}
