using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class DataTests
{
	// Issue 8: every table of the CDN stand-in comes down through StaticData, JsonParse reads them
	// all without LoadFail, the stages, orders, guests and goods they name are all found (no
	// DataNotFoundException), and ModelManager comes up.
	[Fact]
	public void EveryTableLoadsFromTheCdn()
	{
		using (var chain = new ServerChain())
		{
			ModelManager model = chain.LoadStaticData();
			JsonParse data = JsonParse.GetInstance();

			foreach (string table in Directory.GetFiles(Path.Combine(chain.Server.CdnDir, "data"), "*.json"))
				Assert.True(File.Exists(Extern.GetFilePath(Path.GetFileNameWithoutExtension(table) + ".txt")), table);
			Assert.True(data.IsDone);
			Assert.NotNull(model.GetUserData());
			Assert.Equal(1, data.GetSettingValue(SettingType.Database));

			foreach (AreaItems area in Enum.GetValues(typeof(AreaItems)))
			{
				if (area == AreaItems.None) continue;
				Assert.NotEqual("", data.GetItemInfo(area).Name);
				Assert.NotEmpty(data.GetStage(area));
				foreach (int stage in data.GetStage(area))
				{
					Assert.Equal(3, data.GetStageSetting(area, stage).Stars.Count);
					foreach (OrderStruct order in data.GetStageOrder(area, stage))
					{
						data.GetItemInfo(order.Guest);
						foreach (GoodsItems goods in order.Order) data.GetItemInfo(goods);
					}
				}
				Assert.NotEmpty(data.GetInGameItemShopDisplay(area));
			}
			foreach (PowerBallItems item in Enum.GetValues(typeof(PowerBallItems)))
				data.GetPowerBallValue(item);
			Assert.NotNull(data.GetBonus(0));
			Assert.Empty(PlayerLoop.Exceptions);
		}
	}
}
