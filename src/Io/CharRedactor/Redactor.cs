using Io.Assets.Scripts.BodyPartsProcedural;
using Io.Assets.Scripts.BodyPartsProcedural.Base;
using Io.Assets.Scripts.BodyPartsProcedural.Collider;
using Io.Assets.Scripts.Helpers;
using Io.Assets.Scripts.Procedural;
using Io.Assets.Scripts.Recourses.Cloth;
using Io.Assets.Scripts.Procedural.CharacterProcedural.Customization;
using Io.Assets.Scripts.Procedural.CharacterProcedural.JsonFormat;
using Io.Assets.Scripts.Recourses;
using Io.Assets.Scripts.Procedural.CharacterProcedural;
using Io.Assets.Scripts.Procedural.CharacterProcedural.New;
using UnityEngine;
using Io.Player.CharacterDatabase;
using Ex = Io.Helpers.Extensions;
using Io.CharRedactor;

namespace Io.CharRedactor
{
    /// <summary>
    /// Empty component. Its scene references rely on this class name and namespace staying the
    /// same.
    /// </summary>
    public class Redactor : MonoBehaviour
    {
    }
}
