/*
 * Serializable struct wrapping one array of MapInfos, null until assigned.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace RPG
{
    [Serializable]
    public struct MapInfosArray
    {
        public MapInfos[] MapInfoArray;
    }
}
