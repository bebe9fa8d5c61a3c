using RALROVO.AlarmServer.DataModel.Data;
using RALROVO.Core.VisitorPattern;
using RALROVO.DataModel;
using RALROVO.DataModel.WrapperViews;

namespace RALROVO.AlarmServer.DataModel.View
{

    /// <summary>
    /// Visitor used to calculate in AlarmTree and AlarmTreeFolderviews the alarm points under them.
    /// </summary>
    public class AlarmPointsCounterVisitor : IVisitor
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public AlarmPointsCounterVisitor() { }



        /// <summary>
        /// Called when the visitor has visited an object.
        /// </summary>
        /// <param name="o">The visited object.</param>
        public void OnVisited(object o)
        {

            // Obtenemos el objeto que sirve de base a la vista del Itam

            RALROVO.DataModel.TreeDataModel itemViewOwner = o as RALROVO.DataModel.TreeDataModel;

            // Each AlarmTreeItem successor counts 1, and each folder or tree successor adds its
            // view's stored count. A folder with 3 items and a subfolder holding 5 gets 8. This
            // relies on child views already holding their counts when the parent is visited.
            int alarmPointsCount = 0;


            // Calculamos los alarm points de la vista

            foreach (object node in  itemViewOwner.Successors)
            {

                // The checks are independent, so a node matching more than one type is counted
                // once per match.
                if (node is Data.AlarmTreeItem)
                {

                    alarmPointsCount = alarmPointsCount + 1;

                }

                if (node is Data.AlarmTreeFolder)
                {

                    // The count lives on the view named "view" from the current ViewsManager, not
                    // on the data object.
                    AlarmTreeFolder alarmTreeFolder = ViewsManager.CurrentManager.GetNamedViewFor("view", node as Data.AlarmTreeFolder) as AlarmTreeFolder;

                    alarmPointsCount = alarmPointsCount + alarmTreeFolder.AlarmPointsCount;


                }

                if (node is Data.AlarmTree)
                {

                    AlarmTree alarmTree = ViewsManager.CurrentManager.GetNamedViewFor("view", node as Data.AlarmTree) as AlarmTree;

                    alarmPointsCount = alarmPointsCount + alarmTree.AlarmPointsCount;


                }

            }


            // Si es un Root asignamos la cantidad de alarm points en la vista raiz y sus hojas

            if (itemViewOwner is Data.AlarmTreesRoot)
            {

                // The total is written to the view of the visited node itself.
                AlarmTreesRoot alarmTreesRoot = ViewsManager.CurrentManager.GetNamedViewFor("view", itemViewOwner as Data.AlarmTreesRoot) as AlarmTreesRoot;


                alarmTreesRoot.AlarmPointsCount = alarmPointsCount;



            }


            //Si es un AlarmTree asignamos la cantidad de alarm points en la vista raiz y sus hojas

            if (itemViewOwner is Data.AlarmTree)
            {


                AlarmTree alarmTree = ViewsManager.CurrentManager.GetNamedViewFor("view", itemViewOwner as Data.AlarmTree) as AlarmTree;

                alarmTree.AlarmPointsCount = alarmPointsCount;


            }


            //Si es un Itemdirectory asignamos la cantidad de alarm points en la vista actual y sus hojas

            if (itemViewOwner is Data.AlarmTreeFolder)
            {

                AlarmTreeFolder alarmTreeFolder = ViewsManager.CurrentManager.GetNamedViewFor("view", itemViewOwner as Data.AlarmTreeFolder) as AlarmTreeFolder;


                alarmTreeFolder.AlarmPointsCount = alarmPointsCount;

            }

        }


        /// <summary>
        /// Called when the visitor is going to visit an object to decide if it must visit it or not.
        /// </summary>
        /// <param name="o">The object to visit.</param>
        /// <returns>Whether it must visit the object or not.</returns>
        public bool OnVisiting(object o)
        {

            // Solamente visitamos si el objeto es un AlarmTreesRoot, un AlarmTree y un AlarmTreeFolder

            if (o is Data.AlarmTreesRoot || o is Data.AlarmTree || o is Data.AlarmTreeFolder)
            {

                // Only roots, trees and folders are visited. Alarm points are counted by their
                // parent.
                return true;

            }


            return false;

        }


    }

}
