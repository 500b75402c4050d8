/*
 * Checks two small helpers. UnixTime turns a UTC instant into whole seconds and back into the same
 * instant. NGWord.Init copies its row's "ngword" value and leaves the field null when the key is
 * absent.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class MasterDataTests
{
	[Fact]
	public void UnixTimeRoundTripsThroughUtc()
	{
		var t = new DateTime(2020, 5, 1, 12, 30, 15, DateTimeKind.Utc);
		long secs = UnixTime.ToUnixTime(t);
		Assert.Equal(1588336215L, secs);
		Assert.Equal(t, UnixTime.FromUnixTime(secs).ToUniversalTime());
	}

	[Fact]
	public void NGWordReadsItsRowAndLeavesMissingKeyNull()
	{
		var w = new MasterData.NGWord();
		w.Init(new Dictionary<string, object> { { "ngword", "bad" } });
		Assert.Equal("bad", w.ngword);
		var empty = new MasterData.NGWord();
		empty.Init(new Dictionary<string, object>());
		Assert.Null(empty.ngword);
	}
}
