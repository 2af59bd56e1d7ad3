/*
 * Builds Bot objects with random ids and a randomly chosen photo URL and display name. The photo
 * and name come from two static lookup tables, indexed independently of each other.
 */
using UnityEngine;

class BotSpawner
{
	static string[] sPhotos = 
	{
"http://photos.example/bots/bot01.jpg",
"http://photos.example/bots/bot02.jpg",
"http://photos.example/bots/bot03.jpg",
"http://photos.example/bots/bot04.jpg",
"http://photos.example/bots/bot05.jpg",
"http://photos.example/bots/bot06.jpg",
"http://photos.example/bots/bot07.jpg",
"http://photos.example/bots/bot08.jpg",
"http://photos.example/bots/bot09.jpg",
"http://photos.example/bots/bot10.jpg",
"http://photos.example/bots/bot11.jpg",
"http://webui.social.lordario.com/images/user_undef.png"
 	};

	static string[] sNames = 
	{ 
	"Talvor",
	"Merin",
	"Quessa",
	"Obrin",
	"Falko",
	"Jendry",
	"Pavlin",
	"Rusko",
	"Teodan",
	"Vilmar",
	"Zoren",
	"The Player"
	};

    public static Bot SpawnRandomBot()
    {
        return BotSpawner.SpawnBot(0);
    }

    public static Bot SpawnBot(int iBotIndex)
    {
       Bot oBotObj = new Bot();
       int iPlayerId = Random.Range(0,1000);
       int iSfId = Random.Range(0,1006);
       // Integer Random.Range excludes its upper bound. The player id therefore falls in 0..999
       // and the second id in 0..1005. Image and name indices are each drawn from 0..9 separately,
       // so a photo and a name need not share an index.
       oBotObj.SetProps(iPlayerId, iSfId, BotSpawner.GetImage(Random.Range(0,10)), BotSpawner.GetName(Random.Range(0,10)));
       return oBotObj;
    }

	public static string GetImage(int iIndex)
	{
		return sPhotos[iIndex];
	}

	public static string GetName(int iIndex)
	{
		return sNames[iIndex];
	}

}
