/// <summary>
/// Declares the named option sets that serialized fields pick from, such as the BurstMode field on
/// UniversalGun. Each member takes an implicit int value counting up from 0 in declaration order.
/// Unity stores a serialized enum field as that int. Inserting, removing or reordering members
/// therefore changes which option data that is already saved resolves to. New members are best
/// appended at the end.
/// </summary>
[System.Serializable]
public enum ActionType
{
  PlayAudio,
  StopAudio,
  AudioPlayStopTrigger,
  AudioPlayPauseTrigger,
  AudioChangeVolTrigger,
  PlayAnimation,
  StopAnimation,
  AnimationPlayStopTrigger,
  SetActive,
  SetInactive,
  ActiveInactiveTrigger,
  BroadcastMsgDetonate,
  DestroyObject,
  InfoText,
  GameOver,
  PlayIntroMovie,
  PlayIntroCamera,
  OpenLevelStatusGate,
  AnimatedCamera,
  LevelCompleted,
  SetNewRadarTarget,
  ActivateQuest,
  CompleteQuest,
  PlayerHungerOn,
  PlayerHungerOff,
  SetRecruitNumber,
  SetMaxLevelFriends,
  SetMaxLevelEnemies,
  BroadcastMessage,
  AddLevelScore,
  QuestCompletedMusic,
  NewLevelTask,
  SetDefaultTask
}

[System.Serializable]
public enum AnimalPathType
{
  None,
  Internal,
  AStar
}

[System.Serializable]
public enum BombType
{
  ActivateBomb,
  DeactivateBomb
}

/// <summary>
/// UniversalGun's mode switch moves Single to Burst to Auto and back to Single, skipping any mode
/// whose use flag is off. Fire stops a Single trigger hold after one counted shot and a Burst hold
/// after three, by sending GunIsEmpty. Auto keeps firing at fireRate.
/// </summary>
[System.Serializable]
public enum BurstMode
{
  Single,
  Burst,
  Auto
}

[System.Serializable]
public enum DamageType
{
  Strike,
  Bullet,
  Explosion,
  Water,
  Fall
}

[System.Serializable]
public enum EnemyPathType
{
  None,
  Internal,
  AStar
}

[System.Serializable]
public enum FootprintsType
{
  Blood,
  Water
}

[System.Serializable]
public enum FriendlyPathType
{
  None,
  Internal,
  AStar
}

[System.Serializable]
public enum GameType
{
  Undefined,
  FirstPerson,
  ThirdPerson
}

[System.Serializable]
public enum GateType
{
  GateOff,
  AllEnemiesKilled,
  AllItemsFound,
  AllDoorsOpened,
  AllObjectsDestroyed
}

[System.Serializable]
public enum IntroType
{
  NoIntro,
  IntroMovie,
  IntroCamera
}

[System.Serializable]
public enum JoystickType
{
  Joystick,
  TouchPad,
  Button,
  SwipeLeft,
  SwipeRight,
  SwipeUp,
  SwipeDown
}

[System.Serializable]
public enum KeyType
{
  FirstKey,
  SecondKey,
  ThirdKey
}

[System.Serializable]
public enum MaterialType
{
  RendererMaterial,
  ProjectorMaterial
}

[System.Serializable]
public enum MovementTransferOnJump
{
  None,
  InitTransfer,
  PermaTransfer,
  PermaLocked
}

[System.Serializable]
public enum Page
{
  None,
  Main,
  LoadLevels,
  Options,
  Credits
}

/// <summary>
/// AnimalPathType, EnemyPathType, FriendlyPathType, VehiclePathType and this enum list the same
/// three members in the same order. A given member therefore has the same int in each, for example
/// AStar is 2.
/// </summary>
[System.Serializable]
public enum PathType
{
  None,
  Internal,
  AStar
}

[System.Serializable]
public enum PickupType
{
  Ammo,
  Weapon,
  FirstKey,
  SecondKey,
  ThirdKey,
  Score,
  Life,
  Health,
  HealthBag,
  Food,
  Item,
  Drugs,
  Armor
}

[System.Serializable]
public enum PrefabRecognition
{
  Auto,
  Enemy,
  Friend,
  Neutral
}

[System.Serializable]
public enum QuestState
{
  NotActivated,
  Activated,
  Completed,
  Done
}

/// <summary>
/// PrefabRecognition has the same members in the same order, so matching members share the same
/// int.
/// </summary>
[System.Serializable]
public enum Recognition
{
  Auto,
  Enemy,
  Friend,
  Neutral
}

[System.Serializable]
public enum RespawnIf
{
  AllCases,
  PlayerHasFirstKey,
  PlayerUsedFirstKey,
  PlayerHasSecondKey,
  PlayerUsedSecondKey,
  PlayerHasThirdKey,
  PlayerUsedThirdKey,
  ItemFound,
  SpecificTime
}

[System.Serializable]
public enum ShopPage
{
  Start,
  Buy,
  Sell
}

/// <summary>
/// RespawnIf lists the same nine members in the same order. Matching conditions therefore share an
/// int, for example SpecificTime is 8 in both.
/// </summary>
[System.Serializable]
public enum SpawnIf
{
  AllCases,
  PlayerHasFirstKey,
  PlayerUsedFirstKey,
  PlayerHasSecondKey,
  PlayerUsedSecondKey,
  PlayerHasThirdKey,
  PlayerUsedThirdKey,
  ItemFound,
  SpecificTime
}

[System.Serializable]
public enum Target
{
  CameraAimTarget,
  CameraFixedTarget,
  CustomTarget,
  EnemyWeapon
}

[System.Serializable]
public enum TriggerType
{
  ActionKey,
  OnCollide,
  FromStart,
  OnDamage,
  OnDetonate,
  OnDisable,
  ItemFound,
  PlayerHasFirstKey,
  PlayerUsedFirstKey,
  PlayerHasSecondKey,
  PlayerUsedSecondKey,
  PlayerHasThirdKey,
  PlayerUsedThirdKey,
  PlayerDetectedEnemy,
  OnSetActive,
  AllSpawnEnemiesKilled,
  OnQuestActivate,
  OnQuestComplete,
  OnStartQuestNumber,
  OnPlayerDeath,
  OnGamePaused
}

[System.Serializable]
public enum VehiclePathType
{
  None,
  Internal,
  AStar
}

[System.Serializable]
public enum WhenGameOver
{
  RestartLevelMenu,
  GoToMainMenu
}
