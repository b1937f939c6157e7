using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class JsonTests
{
	// Issue 5, server side: a USER_INFO reply built as the server stand-in builds it (Newtonsoft,
	// Base64) goes through Request.RecvData and ModelManager.ParseReponse into the model and the
	// DoneFun with its values intact: 12 and 12.5, nested arrays, and missing keys (read as empty,
	// and leaving the model's value as it was).
	[Fact]
	public void ServerReplyKeepsItsValuesThroughParseReponse()
	{
		using (var chain = new ServerChain())
		{
			ModelManager model = chain.LoadStaticData();
			int gem = model.GetUserData().Gem;
			var output = new JObject
			{
				{ "user_id", "100001" }, { "coin", 12 }, { "ticket", 3 }, { "rate", 12.5 },
				{ "free_power_ball_time", "2030-01-02 03:04:05" },
				{ "restaurant_time", new JArray(new JObject { { "area_id", "A_0003" }, { "next_time", "2030-01-03 00:00:00" } }) },
				{ "game_item", new JObject { { "ITI_0008", new JObject { { "date", "2030-01-01 00:00:00" }, { "sale", 1 } } } } },
				{ "grid", new JArray(new JArray(1, 2), new JArray(3)) },
			};
			string reply = new JObject { { "result", 0 }, { "output", output } }.ToString(Formatting.None);

			Request request = new GameObject("Request").AddComponent<Request>();
			request.m_nCmd = Cmds.USER_INFO;
			request.RecvFun = model.ParseReponse;
			JSONNode response = null;
			Errors error = Errors.UNSTABLE_NETWORK;
			request.DoneFun = (r, e) => { response = r; error = e; };
			request.RecvData(Convert.ToBase64String(Encoding.UTF8.GetBytes(reply)));

			Assert.Equal(Errors.NO_ERROR, error);
			UserData user = model.GetUserData();
			Assert.Equal("100001", user.UserID);
			Assert.Equal(12, user.Coin);
			Assert.Equal(3, user.Ticket);
			Assert.Equal(gem, user.Gem);
			Assert.Equal(new DateTime(2030, 1, 3), user.GetNextRestaurantTime(AreaItems.A_0003));
			Assert.Equal(SaleState.Sale, JsonParse.GetInstance().GetInGameItem()[InGameItems.ITI_0008].IsSale);
			Assert.Equal(12.5f, response["rate"].AsFloat);
			Assert.Equal("12.5", response["rate"].Value);
			Assert.Equal(12, response["coin"].AsInt);
			Assert.Equal(2, response["grid"][0][1].AsInt);
			Assert.Equal(1, response["grid"][1].Count);
			Assert.True(response["gem"] == null);
			Assert.Equal("", response["absent"]["deeper"].Value);
			Assert.Equal(0, response["grid"][5].AsInt);
		}
	}

	// Issue 5, static data side: a readable JSON table, made Base64 BSON by the CDN stand-in,
	// read by JsonParse with its values intact: numbers 12 and 12.5 where text is read, a
	// missing key as empty text, and nested arrays of numbers and of names.
	[Fact]
	public void StaticTableKeepsItsValuesThroughJsonParse()
	{
		string cdn = ServerChain.CopyCdn();
		string file = Path.Combine(cdn, "data", "MySource_Language_english.json");
		JObject language = JObject.Parse(File.ReadAllText(file));
		language["text"]["A_0001"]["name"] = 12.5;
		language["text"]["A_0002"]["name"] = 12;
		string description1 = (string)language["text"]["A_0003"]["description1"];
		((JObject)language["text"]["A_0003"]).Remove("description2");
		File.WriteAllText(file, language.ToString());
		using (var chain = new ServerChain(cdn))
		{
			chain.LoadStaticData();
			JsonParse data = JsonParse.GetInstance();

			Assert.True(data.IsDone);
			Assert.Equal("12.5", data.GetItemInfo(AreaItems.A_0001).Name);
			Assert.Equal("12", data.GetItemInfo(AreaItems.A_0002).Name);
			Assert.Equal(description1, data.GetItemInfo(AreaItems.A_0003).Description1);
			Assert.Equal("", data.GetItemInfo(AreaItems.A_0003).Description2);
			Assert.Equal(new[] { 100, 160, 210 }, data.GetStageSetting(AreaItems.A_0001, 2).Stars.ToArray());
			Assert.Equal(new[] { GoodsItems.G_1001, GoodsItems.G_1003 }, data.GetStageOrder(AreaItems.A_0001, 2)[2].Order.ToArray());
		}
		Directory.Delete(cdn, true);
	}
}
