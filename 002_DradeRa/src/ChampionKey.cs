// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo

/// <summary>
/// Key of all playable champions in the game.
/// </summary>
public enum ChampionKey
{
	/// <summary>
	/// Values follow declaration order from 0, so inserting a name renumbers every entry after it.
	/// </summary>
	Ezreal,
	Fiora,
	Vi,
	Ekko,
	Nidalee,
	Xerath,
	Ahri,
	Varus,
	Jinx,
	KaiSa,
	Ashe,
	Caitlyn,
	Lucian,
	Jhin,
	Sivir,
	Zeri,
	Xayah,
	Draven,
	Samira,
	MissFortune,
	Aphelios,
	Vayne,
	Senna,
	Seraphine,
	Tristana,
	KogMaw,
	Twitch,
	Nilah,
	Ziggs,
	Karthus,
	Kalista,
	Brand,
	
	/// <summary>
	/// Blank lines do not reset the numbering, so Braum is 32.
	/// </summary>
	Braum,
	Darius,
	Diana,
	Elise,
	Garen,
	Graves,
	Gwen,
	Irelia,
	Janna,
	JarvanIV,
	Jayce,
	Karma,
	Katarina,
	Kayn,
	LeBlanc,
	LeeSin,
	Leona,
	Lux,
	Malphite,
	Morgana,
	Pantheon,
	Pyke,
	Qiyana,
	Rakan,
	Riven,
	Ryze,
	Shen,
	Sona,
	Sylas,
	Syndra,
	Talon,
	TwistedFate,
	Viego,
	XinZhao,
	Yasuo,
	Yone,
	Zilean,
	Zoe,
	Zyra,
	
	Thresh,
	Nautilus,
	Blitzcrank
}
