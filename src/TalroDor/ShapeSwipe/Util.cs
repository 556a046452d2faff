using UnityEngine;

namespace TalroDor.ShapeSwipe
{
	/// <summary>
	/// Shared between the menu and the game: the flag that opens the results, the language and its
	/// texts, and the scores, which the game keeps in PlayerPrefs.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Order of the menu's LanguageMarkers.
		/// </summary>
		public enum LanguageType
		{
			ENGLISH,
			FRENCH,
			SPANISH,
			GERMAN,
			PORT
		}

		/// <summary>
		/// Set when a game ends, so the menu opens the results on its next enable.
		/// </summary>
		public static bool ShowResults;

		public static LanguageType Language = LanguageType.ENGLISH;

		public static string HelpText;
		public static string UnlockText;
		public static string ThanksText;
		public static string BuyText;
		public static string CancelText;

		// One row per language, in LanguageType order: help, unlock, thanks, buy, cancel.
		private static readonly string[][] Texts =
		{
			new[] { "Each game uses one try.\nScore as many points as you can\nand beat your best!",
				"Unlock the full game:\nunlimited tries, Extreme mode\nand no more ads!",
				"Thanks for playing!", "BUY", "NO THANKS" },
			new[] { "Chaque partie utilise un essai.\nMarquez le plus de points possible\net battez votre record !",
				"Débloquez le jeu complet :\nessais illimités, mode Extrême\net plus de publicités !",
				"Merci d'avoir joué !", "ACHETER", "NON MERCI" },
			new[] { "Cada partida usa un intento.\n¡Consigue todos los puntos que puedas\ny supera tu récord!",
				"Desbloquea el juego completo:\n¡intentos ilimitados, modo Extremo\ny sin anuncios!",
				"¡Gracias por jugar!", "COMPRAR", "NO, GRACIAS" },
			new[] { "Jedes Spiel kostet einen Versuch.\nSammle so viele Punkte wie möglich\nund schlage deinen Rekord!",
				"Schalte das ganze Spiel frei:\nunbegrenzte Versuche, Extrem-Modus\nund keine Werbung mehr!",
				"Danke fürs Spielen!", "KAUFEN", "NEIN DANKE" },
			new[] { "Cada jogo usa uma tentativa.\nFaça o máximo de pontos que puder\ne supere seu recorde!",
				"Desbloqueie o jogo completo:\ntentativas ilimitadas, modo Extremo\ne sem anúncios!",
				"Obrigado por jogar!", "COMPRAR", "NÃO, OBRIGADO" }
		};

		public static void SetText(LanguageType language)
		{
			Language = language;
			string[] texts = Texts[(int)language];
			HelpText = texts[0];
			UnlockText = texts[1];
			ThanksText = texts[2];
			BuyText = texts[3];
			CancelText = texts[4];
		}

		public static int GetLastScore()
		{
			return PlayerPrefs.GetInt("LastScore");
		}

		public static int GetBestScore()
		{
			return PlayerPrefs.GetInt("BestScore");
		}

		public static int GetExtremeBestScore()
		{
			return PlayerPrefs.GetInt("ExtremeBestScore");
		}

		public static void ResetScores()
		{
			PlayerPrefs.SetInt("LastScore", 0);
			PlayerPrefs.SetInt("BestScore", 0);
			PlayerPrefs.SetInt("ExtremeBestScore", 0);
			PlayerPrefs.Save();
		}
	}
}
