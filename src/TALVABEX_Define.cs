/// <summary>
/// Declares shared enums for menu render states, load phases, result kinds, NPC states, language
/// codes and server upload status; none carries logic.
/// </summary>
public enum BOW_MenuState
{
	None,
	Render,
    NoRender,
	Active,
	DisActive,
    Down,
    TextureIndex
}
public enum BOW_LoadState//活动阶段状态
{
	LoadNone,
	LoadIng,
	LoadWait,
	LoadEnd
}
public enum BOW_ResultType
{
	Strike,
	Spare,
    Turkey,
    PingZi
}
public enum BOW_NpcState
{
	Idle,
	Into,
	Ready,
	Strike,
	Spare,
	Miss,
	Rand,
    Turkey,
	Result
}

public enum enumLanguage
{
	CHS,
	ENG,
	JPN
}

public enum enumServerResult
{
	None,
	Uploading,
	Succeed,
	Error
}
