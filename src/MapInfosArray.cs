/*
 * Serializable struct that wraps an array of MapInfo records.
 */
using System.Xml.Serialization;
using System;
using Common;

namespace RPG
{
  [Serializable]
  public struct MapInfosArray
  {
    public MapInfo[] MapInfoArray;
  }
}
