/*
 * Shared enumerations for input modes, optional features, positioning, crash phases and battle
 * event steps and states.
 */
using System;

namespace RPG
{
  #region input options
  /// <summary>
  /// Bit flags; All is 7, the union of Gamepad, Keyboard and Touch.
  /// </summary>
  [Flags]
  public enum InputMode { None=0, Gamepad=1, Keyboard=2, Touch=4, All=7};
  #endregion input options

  /// <summary>
  /// Byte-sized flags; All is 31, the union of the five features.
  /// </summary>
  [Flags]
  public enum Features : byte {None=0, MenuBack=1, FrameBufferScaling=2, Lighting=4, MaxiTiles=8, FullScaleAnimations=16, All=31 }

  public enum RelativeTo
  {
    Absolute,
    Hero,
    Target,
    Party,
    TargetParty,
    EveryBody
  };

  #region Crash Logs
  public enum CrashPhase { None, Startup, GamePlay, Sleep };
  #endregion Crash Logs


  public enum EventType
  {
    Move,
    Stay,
    Return,
    EnableMirror,
    WeaponAttack,
    WeaponDisplay,
    WeaponThrow,
    Animation,
    Picture,
    DealDamage,
    FaceCamera,
    Shake,
    Jump,
    OnAllTargetParallel,
    OnAllTargetSerial,
    AnimationWave,
    AnimationExplosion,
    StartEvade,
    Trailing,
    RecPosition
  }

  public enum EventState
  {
    Idle,
    Running,
    Terminated
  }
}
