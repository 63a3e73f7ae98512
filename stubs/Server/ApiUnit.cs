// Stand-in for the game's server: unit apis.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer {
	void UnitApis() {
	}
}
