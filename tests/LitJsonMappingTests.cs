using System.Collections.Generic;
using LitJson;
using Xunit;

public class LitJsonMappingTests
{
	public class Score
	{
		public string player;
		public int points;
		public double ratio;
		public bool finished;
		public List<int> rounds = new List<int>();
		public Dictionary<string, int> perks = new Dictionary<string, int>();
		public Score best;
	}

	[Fact]
	public void AnObjectWrittenAsJsonReadsBackWithTheSameValues()
	{
		Score score = new Score { player = "Lollo \"the\" knight", points = 42, ratio = 0.75, finished = true };
		score.rounds.AddRange(new[] { 3, 1, 4 });
		score.perks["fire"] = 2;
		score.best = new Score { player = "Pampa", points = 7 };

		string json = JsonMapper.ToJson(score);
		Score back = JsonMapper.ToObject<Score>(json);

		Assert.Equal(score.player, back.player);
		Assert.Equal(42, back.points);
		Assert.Equal(0.75, back.ratio);
		Assert.True(back.finished);
		Assert.Equal(new[] { 3, 1, 4 }, back.rounds);
		Assert.Equal(2, back.perks["fire"]);
		Assert.Equal("Pampa", back.best.player);
		Assert.Null(back.best.best);

		JsonData data = JsonMapper.ToObject(json);
		Assert.Equal(42, (int)data["points"]);
		Assert.Equal(3, data["rounds"].Count);
	}
}
