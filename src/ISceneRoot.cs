/**
 * Description:
 * The root script of a scene, as its mediator sees it
 **/
public interface ISceneRoot {

	void Init ();

	void InitializeScene ();

	void SetData ( object data );

}//end of interface
