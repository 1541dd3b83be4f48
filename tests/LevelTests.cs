/*
 * Checks the generated facility by rebuilding it on an empty server from a seed and reading its
 * tiles back into a grid. Generate keys each child of the facility by its position over 30,
 * rounded, so neighbouring tiles differ by one in x or z. Openings turns a placeholder's canonical
 * sides by the tile's rotation into the sides it opens in that grid. The first test checks fixed
 * features and that a seed reproduces its layout; the second checks, over twenty seeds, that every
 * placeholder's open sides agree with its neighbours.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// The four unit steps in (x, z), used both as offsets to neighbouring cells and as side
    /// directions; Block4D opens all of them.
    /// </summary>
    static readonly (int x, int z)[] Sides = { (0, 1), (1, 0), (0, -1), (-1, 0) };

    // The sides each placeholder opens before its turn.
    static readonly Dictionary<string, (int x, int z)[]> Canonical = new Dictionary<string, (int, int)[]>
    {
        { "Block1D(Clone)", new[] { (-1, 0) } },
        { "Block2DI(Clone)", new[] { (0, 1), (0, -1) } },
        { "Block2DL(Clone)", new[] { (-1, 0), (0, 1) } },
        { "Block3D(Clone)", new[] { (0, 1), (0, -1), (-1, 0) } },
        { "Block4D(Clone)", Sides },
    };

    static Dictionary<(int, int), Transform> Generate(int seed)
    {
        Play.EmptyServer();
        Engine.Send(Play.Db, "GenMap", seed);
        // ToDictionary throws on a repeated key, so two children rounding into one cell fail the
        // test; a tile at x 60, z -29 lands in cell (2, -1).
        return Play.Db.facility.transform.Cast<Transform>().ToDictionary(
            t => ((int)System.Math.Round(t.position.x / 30), (int)System.Math.Round(t.position.z / 30)));
    }

    static HashSet<(int, int)> Openings(Transform tile)
    {
        return new HashSet<(int, int)>(Canonical[tile.name].Select(s =>
        {
            // A y-turn of 90 degrees maps the canonical side (-1, 0) to (0, 1); rounding drops the
            // float error so the result matches the integer sides.
            Vector3 v = tile.rotation * new Vector3(s.x, 0, s.z);
            return ((int)System.Math.Round(v.x), (int)System.Math.Round(v.z));
        }));
    }

    static string Layout(Dictionary<(int, int), Transform> tiles)
    {
        // Names, positions and y-turns of the tiles, followed by the terminal positions, are
        // compared as one string.
        return string.Join(";", tiles.Values.Select(t => t.name + t.position + t.rotation.eulerAngles.y))
            + string.Join(";", GameObject.FindGameObjectsWithTag("Terminal").Select(t => t.transform.position.ToString()));
    }

    [Fact]
    public void TheSeedGeneratesTheFacility()
    {
        Dictionary<(int, int), Transform> tiles = Generate(1234);
        // The tiles span five or six distinct grid columns.
        Assert.InRange(tiles.Keys.Select(k => k.Item1).Distinct().Count(), 5, 6);
        Assert.Equal("Entrance(Clone)", tiles[(-2, 0)].name);
        Assert.Equal("ServerRoom(Clone)", tiles[(0, 0)].name);

        // Exit tiles are those holding an ExitDoor child; exactly one of the two lies above row 0.
        List<Transform> exits = tiles.Values.Where(t => t.Find("ExitDoor(Clone)") != null).ToList();
        Assert.Equal(2, exits.Count);
        Assert.Single(exits, t => t.position.z > 0);
        foreach (Transform exit in exits)
        {
            // The door sits half a 30-unit tile beyond the tile's centre, away from row 0: a tile
            // at z 60 puts it at z 75, one at z -60 at z -75.
            Assert.Equal(exit.position.z + (exit.position.z > 0 ? 15 : -15), exit.Find("ExitDoor(Clone)").position.z, 3);
            Assert.False(exit.Find("TerminalPoints").gameObject.activeSelf);
            Assert.Equal("Red", exit.Find("Map").GetComponent<MeshRenderer>().material.name);
        }
        // The exits' Map/Floor is checked only after a frame has run.
        Engine.Frame();
        Assert.All(exits, exit => Assert.Null(exit.Find("Map/Floor")));

        GameObject[] terminals = GameObject.FindGameObjectsWithTag("Terminal");
        Assert.Equal(3, terminals.Length);
        foreach (GameObject a in terminals)
        {
            // Each terminal lies more than 60 from the origin and at least 50 from every other
            // terminal.
            Assert.True(a.transform.position.magnitude > 60);
            Assert.All(terminals.Where(b => b != a), b => Assert.True(Vector3.Distance(a.transform.position, b.transform.position) >= 50));
        }

        string layout = Layout(tiles);
        Assert.Equal(layout, Layout(Generate(1234)));
        Assert.NotEqual(layout, Layout(Generate(4321)));
    }

    [Fact]
    public void EachTileTakesItsShapeAndTurnFromItsOpenSides()
    {
        for (int seed = 0; seed < 20; seed++)
        {
            Dictionary<(int, int), Transform> tiles = Generate(seed);
            foreach (KeyValuePair<(int x, int z), Transform> tile in tiles)
            {
                // Tiles without a canonical entry, such as the entrance and server room, are not
                // checked themselves but still count as neighbours below.
                if (!Canonical.ContainsKey(tile.Value.name)) continue;
                HashSet<(int, int)> open = Openings(tile.Value);
                bool exit = tile.Value.Find("ExitDoor(Clone)") != null;
                // No neighbour means the side is open only on an exit tile facing away from row 0,
                // so a tile at z -2 needs (0, -1) open; a neighbour along z or a non-placeholder
                // neighbour needs the side open; a placeholder neighbour along x must mirror this
                // side's state on its opposite side.
                foreach ((int x, int z) side in Sides)
                {
                    tiles.TryGetValue((tile.Key.x + side.x, tile.Key.z + side.z), out Transform next);
                    bool isOpen = open.Contains(side);
                    if (next == null)
                        Assert.Equal(exit && side.z == System.Math.Sign(tile.Key.z), isOpen);
                    else if (side.z != 0 || !Canonical.ContainsKey(next.name))
                        Assert.True(isOpen, "seed " + seed + " tile " + tile.Key + " side " + side);
                    else
                        Assert.Equal(isOpen, Openings(next).Contains((-side.x, -side.z)));
                }
            }
        }
    }
}
