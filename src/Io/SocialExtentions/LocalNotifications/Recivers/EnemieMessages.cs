/*
 * Serializable struct holding two parallel arrays, long values named time and string values named
 * enemie.
 */
using System;

namespace Io.SocialExtentions.LocalNotifications.Recivers
{
    [Serializable]
    public struct EnemieMessages
    {
        public long[] time;
        public string[] enemie;
    }
}
