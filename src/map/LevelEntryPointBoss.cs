/*
 * Boss marker that shows nothing extra when it is the last opened level.
 */
using UnityEngine;

namespace map
{
    public class LevelEntryPointBoss : LevelEntryPoint {
        public override void SetAsLastOpened()
        {
            return;
        }
    }
}
