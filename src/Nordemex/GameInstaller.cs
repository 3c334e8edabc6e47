/*
 * Registers the game's services, settings and prefab factories in the scene's Zenject container.
 * The injected HelpersSettings and GameSettings, which GameSettingsInstaller binds, are split into
 * their nested Settings objects so that each class injects only its own block. Managers are bound
 * as single shared instances. The task UI factories pick their prefabs by the same type keys that
 * ContentManager writes into each task's taskTypeSet.
 */
using UnityEngine;
using Zenject;
using UniRx;
using Template.Helpers;

namespace Template.Nordemex
{
	public class GameInstaller : MonoInstaller<GameInstaller>
	{
		/// <summary>
		/// Filled by Zenject from the instances GameSettingsInstaller binds. The settings and
		/// factory bindings dereference both fields, so they must be resolved before
		/// InstallBindings runs.
		/// </summary>
		[Inject] GameSettings gameSettings;
		[Inject] HelpersSettings helpersSettings;
		
		public override void InstallBindings()
		{
			// These calls only register bindings and construct nothing themselves; Zenject works
			// out construction order from dependencies when it resolves them.
			InstallHelpers();
			InstallManagers();
			InstallSettings();
			InstallHelperFactories();
			InstallFactories();
		}
		
		void InstallHelpers()
		{
			// BindInterfacesAndSelfTo with AsSingle gives one instance per container, resolvable
			// by its class and by every interface it implements. This is how Zenject finds
			// interfaces such as IInitializable or ITickable to call.
			Container.BindInterfacesAndSelfTo<StateManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<DataManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<Localization>().AsSingle();
			Container.BindInterfacesAndSelfTo<GameInfo>().AsSingle();
			Container.BindInterfacesAndSelfTo<SaveUtillity>().AsSingle();
			
			
			// FromInstance hands every consumer the same serialized object, so a runtime change
			// made through one reference is seen by all of them.
			Container.Bind<TimerSettings>().FromInstance(helpersSettings.timerSettings);
			Container.Bind<SoundSettings>().FromInstance(helpersSettings.soundSettings);
			
			Container.Bind<DataManager.Settings>().FromInstance(helpersSettings.dataSettings);
			Container.Bind<Localization.Settings>().FromInstance(helpersSettings.localizationSettings);
			Container.Bind<GameInfo.Settings>().FromInstance(helpersSettings.gameInfoSettings);
			Container.Bind<MenuManager.Settings>().FromInstance(helpersSettings.menuSettings);
			Container.Bind<SaveUtillity.Settings>().FromInstance(helpersSettings.saveUtilitySettings);
			Container.Bind<UISelectorInstaller.Settings>().FromInstance(helpersSettings.uISelectorSettings);
			
			Container.Bind<FxManager.Settings>().FromInstance(helpersSettings.fxManagerSettings);
			Container.Bind<PopUpManager.Settings>().FromInstance(helpersSettings.popupManagerSettings);
			
			Container.BindInterfacesAndSelfTo<PopUpManager>().AsSingle();
		}
		
		void InstallManagers()
		{
			// ContentManager gets DataManager from InstallHelpers and its Settings from
			// InstallSettings, and GameManager in turn injects ContentManager.
			Container.BindInterfacesAndSelfTo<ContentManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<GameManager>().AsSingle();
			
			Container.BindInterfacesAndSelfTo<LoginManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<DialogueManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<MentorManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<AvatarManager>().AsSingle();
		}
		

		void InstallSettings()
		{
			// Each nested Settings type is bound once; binding the same type twice would make
			// single-value injection of it ambiguous.
			Container.Bind<ContentManager.Settings>().FromInstance(gameSettings.contentManagerSettings);
			Container.Bind<GameManager.Settings>().FromInstance(gameSettings.gameManagerSettings);
			Container.Bind<LoginManager.Settings>().FromInstance(gameSettings.loginManagerSettings);
			Container.Bind<PlayManager.Settings>().FromInstance(gameSettings.playManagerSettings);
			Container.Bind<TaskManager.Settings>().FromInstance(gameSettings.taskManagerSettings);
			Container.Bind<TaskSelectionUI.Settings>().FromInstance(gameSettings.taskSelectionUISettings);
			Container.Bind<LevelManager.Settings>().FromInstance(gameSettings.levelManagerSettings);
			Container.Bind<LevelGUI.Settings>().FromInstance(gameSettings.levelGUISettings);
			
			Container.Bind<DialogueManager.Settings>().FromInstance(gameSettings.dialogueManagerSettings);
			Container.Bind<DialogueUI.Settings>().FromInstance(gameSettings.dialogueUISettings);
			Container.Bind<MentorManager.Settings>().FromInstance(gameSettings.mentorManagerSettings);
			Container.Bind<MentorSelectUI.Settings>().FromInstance(gameSettings.mentorSelectUISettings);
			Container.Bind<NewUserPanel.Settings>().FromInstance(gameSettings.newUserPanelSettings);
			
			Container.Bind<AvatarManager.Settings>().FromInstance(gameSettings.avatarManagerSettings);
			Container.Bind<AvatarPanel.Settings>().FromInstance(gameSettings.avatarPanelSettings);
			
			Container.Bind<ResultPanel.Settings>().FromInstance(gameSettings.resultPanelSettings);
			Container.Bind<FinalResultPanel.Settings>().FromInstance(gameSettings.finalResultPanelSettings);
			Container.Bind<LeaderboardPanel.Settings>().FromInstance(gameSettings.leaderboardPanelSettings);
			Container.Bind<LanguagePanel.Settings>().FromInstance(gameSettings.languagePanelSettings);
		}

		void InstallHelperFactories()
		{
			// FromComponentInNewPrefab instantiates the prefab on each Create call and returns the
			// named component from it. The prefab reference is read from settings when the
			// bindings are installed.
			Container.BindFactory<FxItem, FxItem.Factory>().FromComponentInNewPrefab(helpersSettings.fxManagerSettings.fxPrefab);
			Container.BindFactory<CollectiblePopUp, CollectiblePopUp.Factory>().FromComponentInNewPrefab(helpersSettings.popupManagerSettings.popUpPrefab);
		}
		
		void InstallFactories()
		{
			// These keys match the taskTypeSet values that ContentManager.RecycleTasks assigns, so
			// a task's type name selects the UI prefab built for it.
			Container.BindFactory<TaskTrueFalseUI, TaskTrueFalseUI.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.ReturnTaskPrefab("TrueFalseSet").gameObject);
			Container.BindFactory<TaskMultipleChoiceUI, TaskMultipleChoiceUI.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.ReturnTaskPrefab("MultipleChoiceSet").gameObject);
			Container.BindFactory<TaskDecisionTreeUI, TaskDecisionTreeUI.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.ReturnTaskPrefab("DecisionTreeSet").gameObject);
			Container.BindFactory<TaskMemoryUI, TaskMemoryUI.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.ReturnTaskPrefab("MemorySet").gameObject);
			Container.BindFactory<TaskDragUI, TaskDragUI.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.ReturnTaskPrefab("DragSet").gameObject);
			Container.BindFactory<TaskWordPuzzleUI, TaskWordPuzzleUI.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.ReturnTaskPrefab("WordPuzzleSet").gameObject);
			
			// The drag and word puzzle item factories take their prefabs from per-task settings
			// nested inside taskManagerSettings.
			Container.BindFactory<DragItem, DragItem.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.taskDragUISettings.dragItemPrefab);
			Container.BindFactory<DropZoneItem, DropZoneItem.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.taskDragUISettings.dropZoneItemPrefab);
			Container.BindFactory<WordPuzzleLetterItem, WordPuzzleLetterItem.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.taskWordPuzzleUISettings.letterItemPrefab);
			Container.BindFactory<WordPuzzleWordItem, WordPuzzleWordItem.Factory>().FromComponentInNewPrefab(gameSettings.taskManagerSettings.taskWordPuzzleUISettings.wordItemPrefab);
			
			Container.BindFactory<DialogueItem, DialogueItem.Factory>().FromComponentInNewPrefab(gameSettings.dialogueUISettings.dialogueItemPrefab);
			Container.BindFactory<MentorSelectItem, MentorSelectItem.Factory>().FromComponentInNewPrefab(gameSettings.mentorSelectUISettings.mentorSelectItemPrefab);
			
			Container.BindFactory<AvatarItem, AvatarItem.Factory>().FromComponentInNewPrefab(gameSettings.avatarPanelSettings.avatarItemPrefab);
			
			// Each result factory and the leaderboard factory reads its own panel settings, so the
			// shared field name resultItemPrefab can hold different prefabs.
			Container.BindFactory<ResultItem, ResultItem.Factory>().FromComponentInNewPrefab(gameSettings.resultPanelSettings.resultItemPrefab);
			Container.BindFactory<FinalResultItem, FinalResultItem.Factory>().FromComponentInNewPrefab(gameSettings.finalResultPanelSettings.resultItemPrefab);
			Container.BindFactory<LeaderboardItem, LeaderboardItem.Factory>().FromComponentInNewPrefab(gameSettings.leaderboardPanelSettings.itemPrefab);
			
			Container.BindFactory<LanguageItem, LanguageItem.Factory>().FromComponentInNewPrefab(gameSettings.languagePanelSettings.itemPrefab);
		}
	}



	/// <summary>
	/// Serializable container edited through GameSettingsInstaller. Every field is bound by its
	/// type in InstallSettings, and several also supply factory prefabs in InstallFactories.
	/// </summary>
	[System.Serializable]
	public class GameSettings
	{
		public ContentManager.Settings contentManagerSettings;
		public GameManager.Settings gameManagerSettings;
		public LoginManager.Settings loginManagerSettings;
		public PlayManager.Settings playManagerSettings;
		public TaskManager.Settings taskManagerSettings;
		
		public LevelGUI.Settings levelGUISettings;
		public LevelManager.Settings levelManagerSettings;
		public TaskSelectionUI.Settings taskSelectionUISettings;
		
		public DialogueManager.Settings dialogueManagerSettings;
		public DialogueUI.Settings dialogueUISettings;
		
		public MentorManager.Settings mentorManagerSettings;
		public MentorSelectUI.Settings mentorSelectUISettings;
		
		public AvatarManager.Settings avatarManagerSettings;
		public AvatarPanel.Settings avatarPanelSettings;
		
		public NewUserPanel.Settings newUserPanelSettings;
		public ResultPanel.Settings resultPanelSettings;
		public FinalResultPanel.Settings finalResultPanelSettings;
		public LeaderboardPanel.Settings leaderboardPanelSettings;
		public LanguagePanel.Settings languagePanelSettings;
		
	}
}
