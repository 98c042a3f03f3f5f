/*
 * Front page scene root; all behaviour comes from its SceneRoot base.
 */
using UnityEngine;
using model.vo;
using view;

namespace view.components.frontpage {
	public class Frontpage : SceneRoot, ISceneRoot {


	}
}
