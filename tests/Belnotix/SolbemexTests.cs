/*
 * Checks AnimPart upgrading version 0 data and finding material types, ItemInfo building and
 * caching meshes, MeshEx converting stored bone weights, and ActionCommand choosing an action by
 * flag. The Helper stub records AnimPart hooks, which shows that both serialization callbacks
 * reach the static AnimUtils0.helper. Each test sets that static back to null afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using solbemex;
using UnityEngine;
using Xunit;

public class SolbemexTests
{
	class Helper : IFileHelper
	{
		public readonly List<AnimPart> calls = new List<AnimPart>();
		public void OnAfterDeserialize(AnimPart part) { calls.Add(part); }
		public void OnBeforeSerialize(AnimPart part) { calls.Add(part); }
		public void OnAfterDeserialize(AnimFramework fw) { }
		public void OnBeforeSerialize(AnimFramework fw) { }
	}

	/// <summary>
	/// At version 0, part_name decides where value1 and value2 go. glove fills tool_type and
	/// hand_type, shoes fills act_adjust and shoes_height, and hair fills nothing. A row already at
	/// version 1 is left as it is, and every row ends at version 1.
	/// </summary>
	[Theory]
	[InlineData("glove", 0, "axe", "2", "axe", 2, null, 0f)]
	[InlineData("shoes", 0, "run", "1.5", null, 0, "run", 1.5f)]
	[InlineData("hair", 0, "0", "3", null, 0, null, 0f)]
	[InlineData("glove", 1, "axe", "2", null, 0, null, 0f)]
	public void AnimPartVersion0(string part, int version, string v1, string v2, string tool, int hand, string act, float shoes)
	{
		var helper = new Helper();
		AnimUtils0.helper = helper;
		try
		{
			var p = new AnimPart { part_name = part, version = version, value1 = v1, value2 = v2 };
			p.OnAfterDeserialize();
			p.OnBeforeSerialize();
			Assert.Equal((1, tool, hand, act, shoes), (p.version, p.tool_type, p.hand_type, p.act_adjust, p.shoes_height));
			// Each hook reaches the helper once, passing the part itself.
			Assert.Equal(new[] { p, p }, helper.calls);
		}
		finally { AnimUtils0.helper = null; }
	}

	[Fact]
	public void AnimPartMaterialType()
	{
		var p = new AnimPart { mat_type1 = 7, mat_type2 = 8, mat_type3 = 9 };
		// Indexes 1 to 3 map to mat_type1 to mat_type3; 0 and 4 fall outside and give 0.
		Assert.Equal(new[] { 0, 7, 8, 9, 0 }, new[] { 0, 1, 2, 3, 4 }.Select(p.GetMaterialType));
	}

	[Fact]
	public void ItemInfoMeshes()
	{
		var mesh = new Mesh { vertices = new[] { Vector3.one }, boneWeights = new[] { new BoneWeight { boneIndex0 = 2, weight0 = 1 } } };
		var item = new ItemInfo { name = "it", mesh = mesh };
		// An ItemInfo with nothing set returns null instead of a mesh.
		Assert.Null(new ItemInfo().GetOrCreateMesh());
		// GetOrCreateMesh2 builds its MeshEx once and returns the same instance after that.
		// GetOrCreateMesh returns the assigned mesh while one is set.
		var ex = item.GetOrCreateMesh2();
		Assert.Same(ex, item.GetOrCreateMesh2());
		Assert.Same(mesh, item.GetOrCreateMesh());
		item.mesh = null;
		// With mesh cleared, a non-readable Mesh named after the item is built and cached, and it
		// keeps the vertices and bone weights.
		var built = item.GetOrCreateMesh();
		Assert.Same(built, item.GetOrCreateMesh());
		Assert.Equal(("ItemInfo.GetOrCreateMesh it", false, 2), (built.name, built.isReadable, built.boneWeights[0].boneIndex0));
		Assert.Equal(mesh.vertices, built.vertices);
		// saved and loaded: only the public fields come back
		var loaded = new MeshEx();
		foreach (var f in typeof(MeshEx).GetFields()) f.SetValue(loaded, f.GetValue(ex));
		// has_mesh2 plus a MeshEx holding only the copied fields is enough to rebuild the bone
		// index 2 and weight 1.
		var reloaded = new ItemInfo { name = "it", has_mesh2 = true, mesh2 = loaded }.GetOrCreateMesh();
		Assert.Equal((2, 1f), (reloaded.boneWeights[0].boneIndex0, reloaded.boneWeights[0].weight0));
		// OnRelease destroys the built mesh. Unity's overloaded == treats a destroyed object as
		// null, hence == rather than Assert.Null.
		item.OnRelease();
		Assert.True(built == null);
	}

	[Theory]
	[InlineData(false, 1f)]
	[InlineData(true, 0.25f)]
	public void MeshExConvertsWeights(bool use_float, float w0)
	{
		// Reading boneWeights converts boneWeights2 once, caches the result and clears
		// boneWeights2. Without use_float_weight the byte weight 255 becomes 1; with it the float
		// 0.25 is used.
		var ex = new MeshEx { use_float_weight = use_float, boneWeights2 = new[] { new BoneWeightEx { boneIndex1 = 200, weight0 = 255, fweight0 = 0.25f } } };
		var bw = ex.boneWeights;
		Assert.Same(bw, ex.boneWeights);
		Assert.Null(ex.boneWeights2);
		Assert.Equal((200, w0), (bw[0].boneIndex1, bw[0].weight0));
	}

	[Fact]
	public void ActionCommandFirstFlag()
	{
		// The lowest-numbered set flag wins: with 3 and 5 set the result is a3, with only 8 set it
		// is a8, and with none it is null.
		var a = new ActionCommand { act1 = "a1", act3 = "a3", act5 = "a5", act8 = "a8", flag3 = true, flag5 = true };
		Assert.Equal("a3", a.GetCurrentAction());
		a.flag3 = a.flag5 = false;
		Assert.Null(a.GetCurrentAction());
		a.flag8 = true;
		Assert.Equal("a8", a.GetCurrentAction());
	}
}
