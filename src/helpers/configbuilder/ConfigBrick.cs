/*
 * A Brick subclass that also carries a settable BrickData value.
 */
namespace helpers.configbuilder {
	using view.components.build;
	using model.vo.legomodel;

	public class ConfigBrick : Brick {
		public BrickData brickData {get;set;}
	}
}
